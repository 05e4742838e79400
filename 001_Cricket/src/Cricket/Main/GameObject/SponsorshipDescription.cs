/*
 * Plain data record for one sponsorship offer, filled and written by
 * SponsorshipDescriptionManager's Load and Save.
 */
using System;

namespace Cricket.Main.GameObject
{
	public class SponsorshipDescription
	{
		public enum SponsorshipType { Batting, Bowling, Drinks, Food, Car, Clothing };

		public String Name;
		public SponsorshipType Type;
		public float MinSkill;
		public float MaxSkill;
		public float Amount;
		public int MinDuration;
		public int MaxDuration;
	}
}
