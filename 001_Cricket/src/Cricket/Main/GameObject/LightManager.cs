/*
 * Keeps a lazily created shared instance holding a base shadow light and a list of further shadow
 * lights, both replaceable by callers.
 */
using System.Collections.Generic;

using Cricket.Utility.Maths;

namespace Cricket.Main.GameObject
{
	public class LightManager
	{
		private static LightManager manager; 
		protected List<Resources.Models.ShadowLight> list;

		public Resources.Models.ShadowLight BaseLight
		{
			get;
			set;
		}

		public static LightManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new LightManager();
				}

				return manager;
			}
		}

		/// <summary>
		/// The constructor is public, so separate managers besides Instance can exist; each starts
		/// with an empty list and no base light.
		/// </summary>
		public LightManager()
		{
			list = new List<Resources.Models.ShadowLight>();
		}

		public List<Resources.Models.ShadowLight> List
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
	}
}
