/*
 * A mutable tree node with no logic of its own; XMLParser fills its fields. Parent and Child link
 * the tree, and Index is the node's position in its parent's Child list, which NextNode uses to
 * step to the next sibling. Type holds one of the parser's XML_NODE_ constants. The parameterless
 * constructor leaves Child and Attribute null.
 */
namespace Utility.XML 
{
	using System;
    using System.Collections;

	class XMLNode
    {
        private int index;
        private int type;
        private String tag;
        private String val;
        private XMLNode parent;
        private ArrayList attribute;
        private ArrayList child;
        private int line;
        
        public XMLNode()
        {
            
        }

		public int Line
        {
			get
            {
				 return line;
			}
			set
            {
				line = value;
			}
		}

		public int Index
        {
			get
            {
				 return index;
			}
			set
            {
				index = value;
			}
		}

		public int Type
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

		public String Tag
        {
			get
            {
				 return tag;
			}
			set
            {
				tag = value;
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

		public XMLNode Parent
        {
			get
            {
				 return parent;
			}
			set
            {
				parent = value;
			}
		}

		public ArrayList Attribute
        {
			get
            {
				 return attribute;
			}
			set
            {
				attribute = value;
			}
		}

        public ArrayList Child
        {
            get
            {
                return child;
            }
            set
            {
                child = value;
            }
        }
    }
}
