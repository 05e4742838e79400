/*
 * Keeps a name-keyed table of sponsorship offers that persists to a plain text file of fixed
 * seven-line records. Load appends records read from the file and Save writes the table back in
 * the same field order, so a saved file can be loaded again. Instance lazily creates one shared
 * manager, but the constructor is public, and the List setter can swap in a whole new table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
	public class SponsorshipDescriptionManager
	{
		private static SponsorshipDescriptionManager manager = null;

		public static SponsorshipDescriptionManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new SponsorshipDescriptionManager();
				}

				return manager;
			}
		}

		protected Dictionary<String, SponsorshipDescription> sponsorList = null;

		public SponsorshipDescriptionManager()
		{
			sponsorList = new Dictionary<string, SponsorshipDescription>();
		}

		public Dictionary<String, SponsorshipDescription> List
		{
			get
			{
				return sponsorList;
			}
			set
			{
				sponsorList = value;
			}
		}

		/// <summary>
		/// Each record is seven lines in this order: name, amount, type as an enum number, minimum
		/// skill, maximum skill, minimum duration, maximum duration. The table is not cleared
		/// first, so a file with a name already in the table makes Dictionary.Add throw. A file
		/// that ends partway through a record makes ReadLine return null, and the parse throws.
		/// </summary>
		public void Load(String filename)
		{
			StreamReader r = new StreamReader(filename);

			while (!r.EndOfStream)
			{
				SponsorshipDescription s = new SponsorshipDescription();
				s.Name = r.ReadLine();
				// Amount is parsed as an integer, then stored in a float field.
				s.Amount = int.Parse(r.ReadLine());
				s.Type = (SponsorshipDescription.SponsorshipType)int.Parse(r.ReadLine());
				s.MinSkill = float.Parse(r.ReadLine());
				s.MaxSkill = float.Parse(r.ReadLine());
				s.MinDuration = int.Parse(r.ReadLine());
				s.MaxDuration = int.Parse(r.ReadLine());

				sponsorList.Add(s.Name, s);
			}

			r.Close();
		}

		public void Save(String filename)
		{
			StreamWriter w = new StreamWriter(filename);

			// Writes the fields in exactly the order Load reads them, with the type written as its
			// integer value.
			foreach (String s in sponsorList.Keys)
			{
				w.WriteLine(s);
				w.WriteLine(sponsorList[s].Amount);
				w.WriteLine((int)sponsorList[s].Type);
				w.WriteLine(sponsorList[s].MinSkill);
				w.WriteLine(sponsorList[s].MaxSkill);
				w.WriteLine(sponsorList[s].MinDuration);
				w.WriteLine(sponsorList[s].MaxDuration);
			}

			w.Close();
		}
	}
}
