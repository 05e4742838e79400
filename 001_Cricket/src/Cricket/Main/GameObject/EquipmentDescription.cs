/*
 * Holds one piece of equipment's name, cost, price modifier and type as plain mutable properties.
 * The description manager's Load creates these objects and sets Cost from the modifier and a
 * per-type base value.
 */
namespace Cricket.Main.GameObject
{
	public class EquipmentDescription
	{
		public static int[] BASE_DURABILITY = new int[] { 1600, 1000, 1000, 500 };

		public enum EQUIPMENT_TYPE
		{
			bat,
			pad,
			gloves,
			helmet
		};

		private string name;
		private int cost;
		private float modifier;
		private EQUIPMENT_TYPE type;

		public EquipmentDescription()
		{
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

		public int Cost
		{
			get
			{
				return cost;
			}
			set
			{
				cost = value;
			}
		}

		public float Modifier
		{
			get
			{
				return modifier;
			}
			set
			{
				modifier = value;
			}
		}

		public EQUIPMENT_TYPE Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
	}
}
