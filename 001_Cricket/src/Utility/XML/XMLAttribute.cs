/*
 * Holds one name/value string pair; XMLParser builds one per name=value token, splitting at the
 * first '=' and removing every '"' from the value.
 */
namespace Utility.XML
{
	using System;

	class XMLAttribute 
    {
        String name;
        String val;

		public XMLAttribute()
        {

        }

        public XMLAttribute(String n, String v)
        {
            name = n;
            val = v;
        }

		public String Name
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

		public String Value
        {
			get
            {
				 return val;
			}
			set
            {
				val = value;
			}
		}
	}
}
