/*
 * Keeps a table of venue descriptions keyed by venue name, reachable through a lazily created
 * shared instance. Load and Save use a 20-column comma-separated format with no header, in which
 * the min and max climate values take separate columns and the layout is stored as a number.
 * Import and Export use a 14-column "venues.csv" in the working directory, with a header row,
 * "min-max" climate ranges and the layout written as its enum name. The lookup, update and file
 * methods all work on the same dictionary, which the List and PitchList properties can swap out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace Cricket.Main.GameObject
{
	public class PitchDescriptionManager
	{
		/// <summary>
		/// Every method and both dictionary properties read and write this one dictionary, so
		/// replacing it through List or PitchList changes what all of them see.
		/// </summary>
		protected Dictionary<string, PitchDescription> pitchList;
		public static float YARDS_PER_METRE = 0.9144f;
		public static float PITCH_YARDAGE = 22.00f;
		/// <summary>
		/// Derived once, when the class is first used, from the pitch length declared on
		/// PitchDescription.
		/// </summary>
		public static float SIZE_RATIO = (PitchDescription.PITCH_LENGTH / PITCH_YARDAGE) * YARDS_PER_METRE;

		private static PitchDescriptionManager manager = null;

		public static PitchDescriptionManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new PitchDescriptionManager();
				}

				return manager;
			}
		}

		/// <summary>
		/// Copies the keys into a new list in the dictionary's enumeration order, so callers can
		/// change the list without touching the table.
		/// </summary>
		public List<string> GetAllVenues()
		{
			List<string> venues = new List<string>();

			foreach (string name in pitchList.Keys)
			{
				if (!venues.Contains(name))
				{
					venues.Add(name);
				}
			}

			return venues;
		}

		/// <summary>
		/// Collects the names of venues whose Location compares equal to the given string; the
		/// result is empty when none match.
		/// </summary>
		public List<string> GetVenuesByTeam(string team)
		{
			List<string> venues = new List<string>();

			foreach (string name in pitchList.Keys)
			{
				if (pitchList[name].Location.CompareTo(team) == 0)
				{
					venues.Add(name);
				}
			}

			return venues;
		}

		/// <summary>
		/// Walks the keys in enumeration order and returns the entry at position idx, or null when
		/// idx is negative or past the end; each call is linear in the number of venues.
		/// </summary>
		public PitchDescription GetDescription(int idx)
		{
			int i = 0;
			foreach (string pitch in pitchList.Keys)
			{
				if (i == idx)
				{
					return pitchList[pitch];
				}

				i++;
			}

			return null;
		}

		/// <summary>
		/// Same positional lookup as GetDescription(int), so both return the same entry for the
		/// same index.
		/// </summary>
		public PitchDescription GetPitch(int idx)
		{
			int i = 0;
			foreach (string pitch in pitchList.Keys)
			{
				if (i == idx)
				{
					return pitchList[pitch];
				}

				i++;
			}

			return null;
		}

		/// <summary>
		/// Uses the same positional walk, so GetName(i) names the entry that GetPitch(i) returns as
		/// long as the table isn't changed in between; out-of-range indexes give an empty string.
		/// </summary>
		public string GetName(int idx)
		{
			int i = 0;
			foreach (string pitch in pitchList.Keys)
			{
				if (i == idx)
				{
					return pitch;
				}

				i++;
			}

			return "";
		}

		public PitchDescriptionManager()
		{
			pitchList = new Dictionary<string, PitchDescription>();
		}

		/// <summary>
		/// Unlike the positional lookups this never returns null: an unknown name gets a default
		/// PitchDescription, which is added to the table and stays there.
		/// </summary>
		public PitchDescription GetDescription(string name)
		{
			if (!pitchList.ContainsKey(name))
			{
				pitchList.Add(name, new PitchDescription());
			}

			return pitchList[name];
		}

		public Dictionary<string, PitchDescription> List
		{
			get
			{
				return pitchList;
			}
			set
			{
				pitchList = value;
			}
		}

		/// <summary>
		/// Inserts the venue or replaces the existing entry with the same name, so one name never
		/// holds two descriptions.
		/// </summary>
		public void UpdatePitch(string name, PitchDescription bd)
		{
			if (pitchList.ContainsKey(name))
			{
				pitchList[name] = bd;
			}
			else
			{
				pitchList.Add(name, bd);
			}
		}

		/// <summary>
		/// A name that isn't present is ignored.
		/// </summary>
		public void RemovePitch(string name)
		{
			if (pitchList.ContainsKey(name))
			{
				pitchList.Remove(name);
			}
		}

		/// <summary>
		/// Replaces the whole table with the file's contents; each line must have at least 19
		/// comma-separated fields, with an optional 20th for the type, and the file has no header
		/// line.
		/// </summary>
		public void Load(string filename)
		{
			StreamReader reader = new StreamReader(filename);
			// The table is emptied before reading, so on a parse error or a duplicate name only
			// the rows before the bad line remain loaded.
			pitchList.Clear();

			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				string[] attributes = line.Split(new char[] { ',' });

				string name = attributes[0];
				string location = attributes[1];
				float bounce = float.Parse(attributes[2], CultureInfo.InvariantCulture);
				float seam = float.Parse(attributes[3], CultureInfo.InvariantCulture);
				float swing = float.Parse(attributes[4], CultureInfo.InvariantCulture);
				float spin = float.Parse(attributes[5], CultureInfo.InvariantCulture);
				string spritesheet = attributes[6];
				float width = float.Parse(attributes[7], CultureInfo.InvariantCulture);
				float height = float.Parse(attributes[8], CultureInfo.InvariantCulture);
				// Climate values are capped while loading: temperature and wind at 50 and humidity
				// at 80, so a stored max temperature of 55 loads as 50, while values below the cap
				// pass through unchanged.
				float mintemperature = Math.Min(50, float.Parse(attributes[9], CultureInfo.InvariantCulture));
				float maxtemperature = Math.Min(50, float.Parse(attributes[10], CultureInfo.InvariantCulture));
				float minhumidity = Math.Min(80, float.Parse(attributes[11], CultureInfo.InvariantCulture));
				float maxhumidity = Math.Min(80, float.Parse(attributes[12], CultureInfo.InvariantCulture));
				float minwind = Math.Min(50, float.Parse(attributes[13], CultureInfo.InvariantCulture));
				float maxwind = Math.Min(50, float.Parse(attributes[14], CultureInfo.InvariantCulture));
				float friction = float.Parse(attributes[15], CultureInfo.InvariantCulture);
				// Layout and type are parsed with int.Parse without the invariant culture, unlike
				// the float columns.
				int layout = int.Parse(attributes[16]);
				float deteriorate = float.Parse(attributes[17], CultureInfo.InvariantCulture);
				// Only the exact text "1" marks a venue lockable; "true" or " 1" load as not
				// lockable.
				bool lockable = attributes[18].CompareTo("1") == 0;
				// Older lines with 19 fields get type 0, so files written before the type column
				// was added still load.
				int type = attributes.Length > 19 ? int.Parse(attributes[19]) : 0;
				
				GameInstance.NOPLn(name + " = " + width + " ; " + height);

				PitchDescription pitch = new PitchDescription();
				pitch.Name = name;
				pitch.Location = location;
				pitch.Bounce = bounce;
				pitch.Seam = seam;
				pitch.Swing = swing;
				pitch.Spin = spin;
				pitch.Spritesheet = spritesheet;
				pitch.BoundarySizeW = width;
				pitch.BoundarySizeH = height;
				pitch.MinTemperature = mintemperature;
				pitch.MaxTemperature = maxtemperature;
				pitch.MinHumidity = minhumidity;
				pitch.MaxHumidity = maxhumidity;
				pitch.MinWind = minwind ;
				pitch.MaxWind = maxwind;
				pitch.Friction = friction;
				pitch.Layout = layout;
				pitch.Deteriorate = deteriorate;
				pitch.Lockable = lockable;
				pitch.Type = type;

				pitch.Friction = friction;
				pitch.Type = type;

				// Add throws if two lines share a name, which ends the load partway through.
				pitchList.Add(name, pitch);
			}

			reader.Close();
		}

		/// <summary>
		/// Merges rows from "venues.csv" into the table without clearing it and returns how many
		/// venues were added or replaced.
		/// </summary>
		public int Import(bool overwrite)
		{
			int count = 0;
			StreamReader reader = new StreamReader("venues.csv");
			// Skips the header row that Export writes.
			reader.ReadLine();
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				string[] attributes = line.Split(new char[] { ',' });

				string name = attributes[0];
				string location = attributes[1];
				float bounce = float.Parse(attributes[2], CultureInfo.InvariantCulture);
				float seam = float.Parse(attributes[3], CultureInfo.InvariantCulture);
				float swing = float.Parse(attributes[4], CultureInfo.InvariantCulture);
				float spin = float.Parse(attributes[5], CultureInfo.InvariantCulture);
				float width = float.Parse(attributes[6], CultureInfo.InvariantCulture);
				float height = float.Parse(attributes[7], CultureInfo.InvariantCulture);
				// Each climate column is a "min-max" range split on '-', so "20-35" gives a
				// minimum of 20 and a maximum of 35; a column with no '-' throws when index 1 is
				// read.
				float mintemperature = float.Parse(attributes[8].Split(new char[] { '-' })[0].Trim(), CultureInfo.InvariantCulture);
				float maxtemperature = float.Parse(attributes[8].Split(new char[] { '-' })[1].Trim(), CultureInfo.InvariantCulture);
				float minhumidity = float.Parse(attributes[9].Split(new char[] { '-' })[0].Trim(), CultureInfo.InvariantCulture);
				float maxhumidity = float.Parse(attributes[9].Split(new char[] { '-' })[1].Trim(), CultureInfo.InvariantCulture);
				float minwind = float.Parse(attributes[10].Split(new char[] { '-' })[0].Trim(), CultureInfo.InvariantCulture);
				float maxwind = float.Parse(attributes[10].Split(new char[] { '-' })[1].Trim(), CultureInfo.InvariantCulture);
				// The friction read from the file is scaled up by 2.5%, so 0.4 becomes 0.41.
				float friction = float.Parse(attributes[11], CultureInfo.InvariantCulture) * 1.025f;
				float deteriorate = float.Parse(attributes[12], CultureInfo.InvariantCulture);
				// The layout column holds an enum member name such as the ones Export writes;
				// Enum.Parse is case-sensitive here and throws on an unknown name.
				Field.FieldLayout layout = (Field.FieldLayout)Enum.Parse(typeof(Field.FieldLayout),attributes[13]);

				// An existing venue is kept unless overwrite is set; kept venues are logged and
				// not counted.
				if (!pitchList.ContainsKey(name) || overwrite)
				{
				PitchDescription pitch = new PitchDescription();
				
				pitch.Bounce = bounce;
				pitch.BoundarySizeW = width;
				pitch.BoundarySizeH = height;
				pitch.Deteriorate = deteriorate;
				pitch.Friction = friction;
				pitch.Layout = (int)layout;
				pitch.Location = location;
				pitch.MaxHumidity = maxhumidity;
				pitch.MaxTemperature = maxtemperature;
				pitch.MaxWind = maxwind;
				pitch.MinHumidity = minhumidity;
				pitch.MinTemperature = mintemperature;
				pitch.MinWind = minwind;
				pitch.Name = name;
				pitch.Seam = seam;
				pitch.Spin = spin;
				pitch.Swing = swing;
				// Imported venues always use the "pitch" spritesheet, and Lockable and Type keep
				// the defaults of a new PitchDescription.
				pitch.Spritesheet = "pitch";

				if (!pitchList.ContainsKey(name))
				{
					pitchList.Add(name, pitch);
				}
				else
				{
					pitchList[name] = pitch;
				}
				count++;
				}
				else
				{
					GameInstance.NOPLn("IGNORING VENUE: " + name);
				}
			}

			reader.Close();
			return count;
		}

		/// <summary>
		/// Writes the whole table to "venues.csv" in the column order Import reads, overwriting any
		/// existing file. Names and locations must not contain commas, because fields are not
		/// quoted and a stray comma would shift every later column.
		/// </summary>
		public void Export()
		{
			StreamWriter writer = new StreamWriter("venues.csv");
			writer.WriteLine("Name,Location,Bounce,Seam,Swing,Spin,Width(m),Height(m),Temperature,Humidity,Wind,Friction,Deterioration,Layout(Solid/Horizontal/Vertical/Checkered)");
			foreach (string name in pitchList.Keys)
			{
				// Climate ranges are joined with '-' and the layout is cast to FieldLayout so that
				// its name is written, which matches Import's Enum.Parse.
				writer.WriteLine(name + "," + pitchList[name].Location + "," + pitchList[name].Bounce.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].Seam.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].Swing.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].Spin.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].OBW.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].OBH.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].MinTemperature.ToString(CultureInfo.InvariantCulture) + "-" + pitchList[name].MaxTemperature.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].MinHumidity.ToString(CultureInfo.InvariantCulture) + "-" + pitchList[name].MaxHumidity.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].MinWind.ToString(CultureInfo.InvariantCulture) + "-" + pitchList[name].MaxWind.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].Friction.ToString(CultureInfo.InvariantCulture) + "," + pitchList[name].Deteriorate.ToString(CultureInfo.InvariantCulture) + "," + (Field.FieldLayout)pitchList[name].Layout);
			}

			writer.Close();
		}

		/// <summary>
		/// Writes one line per venue in the 20-column order Load reads back by index, including
		/// lockable as 1 or 0 and the numeric type.
		/// </summary>
		public void Save(string filename)
		{
			try
			{
				StreamWriter writer = new StreamWriter(filename);
				foreach (string name in pitchList.Keys)
				{
					if (GameInstance.VERBOSE)
						GameInstance.NOPLn("SAVING " + name);

					writer.Write(
						name + "," +
						pitchList[name].Location + "," +
						pitchList[name].Bounce.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].Seam.ToString(CultureInfo.InvariantCulture) + "," + 
						pitchList[name].Swing.ToString(CultureInfo.InvariantCulture) + "," + 
						pitchList[name].Spin.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].Spritesheet + "," +
						pitchList[name].OBW.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].OBH.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MinTemperature.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MaxTemperature.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MinHumidity.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MaxHumidity.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MinWind.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].MaxWind.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].Friction.ToString(CultureInfo.InvariantCulture) + "," +
						pitchList[name].Layout  + "," +
						pitchList[name].Deteriorate.ToString(CultureInfo.InvariantCulture)  + "," +
						(pitchList[name].Lockable ? 1 : 0) + "," +
						(pitchList[name].Type)
						);
					writer.WriteLine();
				}
				writer.Close();
			}
			catch (Exception e)
			{
				if (GameInstance.VERBOSE)
					GameInstance.NOPLn(e.Message);

				if (GameInstance.VERBOSE)
					GameInstance.NOPLn(e.StackTrace);
			}
		}

		public Dictionary<string, PitchDescription> PitchList
		{
			get
			{
				return pitchList;
			}
			set
			{
				pitchList = value;
			}
		}
	}
}
