/*
 * Holds one team's country, name, animation, sheet, home ground and origin. The regional manager's
 * Load fills in all of these except Origin.
 */
namespace Cricket.Main.GameObject
{
	public class RegionalDescription
	{
		private string country;
		private string name;
		public string Animation { get; set; }
		public string Sheet { get; set; }
		public string Homeground { get; set; }
		public string Origin { get; set; }

		public RegionalDescription()
		{
		}

		public string Country
		{
			get
			{
				return country;
			}
			set
			{
				country = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
	}
}
