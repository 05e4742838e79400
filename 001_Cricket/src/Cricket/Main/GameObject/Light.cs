/*
 * Holds a light's position, settable after construction through the Position property.
 */
using Cricket.Utility.Maths;

namespace Cricket.Main.GameObject
{
	public class Light
	{
		protected Vector3D position;

		public Light(Vector3D _p)
		{
			position = _p;
		}

		public Vector3D Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
	}
}
