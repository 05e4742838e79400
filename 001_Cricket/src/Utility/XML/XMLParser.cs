namespace Utility.XML 
{
	using System;
    using System.IO;
    using System.Collections;

	class XMLParser
    {
        #region constants

        public const int XML_NODE_ELEMENT = 1;
        public const int XML_NODE_VALUE = 2;
        public const int XML_NODE_TERMINATE = 3;

        public const int XML_ERROR_MISMATCHED_TAG = -1;
        public const int XML_ERROR_NONTERMINATED_TAG = -2;
        public const int XML_OK = 0;

        #endregion constants
        #region members

        private XMLNode root;
        private XMLNode currentNode; 

        #endregion members
        #region methods

        public XMLParser()
        {
            root = null;
            currentNode = null;
        }

        public XMLParser(String filename)
        {
            root = null;
            currentNode = null;
            int response = Parse(filename);
            switch (response)
            {
                case XMLParser.XML_ERROR_MISMATCHED_TAG:
                    Resources.Logs.LogManager.Instance.AddMessage(Resources.Logs.LogManager.LOG_ERROR, "Mismatched tag found in: "+filename);
                    break;
                case XMLParser.XML_ERROR_NONTERMINATED_TAG:
                    Resources.Logs.LogManager.Instance.AddMessage(Resources.Logs.LogManager.LOG_ERROR, "Non-terminated tag found in: " + filename);
                    break;
            }
        }

        /// <summary>
        /// Reads the file one character at a time and builds a tree under root. A closing tag also
        /// adds a terminate node to the parent's children, so sibling lists interleave element
        /// nodes and terminate nodes. Returns XML_OK or one of the XML_ERROR_* codes, and stops at
        /// the first error. A root that already exists is kept, so new top-level elements are added
        /// beneath the current node instead of replacing the root.
        /// </summary>
        public int Parse(String filename)
        {
            // load the file.
            StreamReader reader = new StreamReader(filename);
            // make a tag stack to make sure that the entire document is valid.
            ArrayList stack = new ArrayList();
            // current char and current tag string.
            char c;
            String tag = "";
            // current value string.
            String value = "";
            String attributeToken = "";
            // current attribute list.
            ArrayList attributeTokens = new ArrayList();
            // booleans to tell if we are recording the tag or value.
            bool recordtag = false;
            bool recordopen = false;
            bool recordvalue = false;
            bool recordattr = false;
            // Counts the newlines read so far, so it starts at 0: a tag on the file's first line
            // records Line 0.
            int linenumber = 0;
            // go through each char in the stream.
            while (reader.Peek() != -1)
            {
                c = (char)reader.Read();
                if (c == '\n')
                    linenumber++;
                // start of a tag (open).
                if (c == '<')
                {
                    // start recording tag
                    recordtag = true;
                    recordopen = false;
                    recordvalue = false;
                    recordattr = false;
                    attributeTokens = new ArrayList();
                    tag = "";
                    attributeToken = "";
                }
                // end of a tag.
                else if (c == '>')
                {
                    if (attributeToken.Length > 0)
                        attributeTokens.Add(attributeToken);

                    // work out the attributes.
                    ArrayList attributes = new ArrayList();
                    // Each attribute token is split at its first '='; a token with no '=' goes to
                    // the catch below.
                    if (attributeTokens.Count > 0)
                    {
                        for (int i = 0; i < attributeTokens.Count; i++)
                        {
                            String str = (String)attributeTokens[i];
                            XMLAttribute attr = null;
                            // name until = sign, rest will be value (gets rid of attr name).
                            try
                            {
                                attr = new XMLAttribute(str.Substring(0, str.IndexOf('=')), str.Substring(str.IndexOf("=") + 1));

                            }
                            catch (Exception e)
                            {
                                // Only writes the failing token to parse-log.txt, then skips it.
                                StreamWriter w = new StreamWriter("parse-log.txt");
                                w.WriteLine(str);
                                w.Close();
                                continue;
                            }

                            // gets rid of the '"' around the value.
                            for (int j = attr.Value.Length - 1; j >= 0; j--)
                            {
                                if (attr.Value[j] == '"')
                                    attr.Value = attr.Value.Remove(j, 1);
                            }
                            attributes.Add(attr);
                        }
                    }

                    // found an 'open' tag e.g. <texture>
                    if (recordtag)
                    {
                        recordvalue = true;
                        // indicate that a new node has been added to the tree.
                        stack.Add(tag);
                        // The first open tag becomes the root, and every later open tag becomes a
                        // child of currentNode, which then moves down to it.
                        if (root != null)
                        {
                            if (currentNode == null)
                                currentNode = root;
                            // add a node to the current node.
                            int nodepos = currentNode.Child.Count;
                            XMLNode node = new XMLNode();
                            node.Index = nodepos;
                            node.Child = new ArrayList();
                            node.Attribute = attributes;
                            node.Parent = currentNode;
                            node.Tag = tag;
                            node.Value = "";
                            node.Type = XMLParser.XML_NODE_ELEMENT;
                            node.Line = linenumber;
                            
                            currentNode.Child.Add(node);
                            // set the current node to the node that was added on.
                            currentNode = (XMLNode)currentNode.Child[currentNode.Child.Count- 1];
                        }
                        else
                        {
                            // its the root node.
                            root = new XMLNode();
                            root.Index = 0;
                            root.Attribute = attributes;
                            root.Child = new ArrayList();
                            root.Parent = null;
                            root.Tag = tag;
                            root.Value = "";
                            root.Type = XMLParser.XML_NODE_ELEMENT;
                            root.Line = linenumber;
                            currentNode = root;
                        }
                        value = "";
                    }
                    // found a 'close' tag e.g. </texture>
                    else if (recordopen)
                    {
                        // found a value for the current tree node.
                        if (value.Length > 0)
                        {
                            currentNode.Value = value;
                            currentNode.Type = XMLParser.XML_NODE_VALUE;
                        }
                        // add a terminate node to the parent node of this level (attributes included).
                        if (currentNode.Parent != null)
                        {
                            XMLNode terminate = new XMLNode();
                            terminate.Child = new ArrayList();
                            terminate.Attribute = attributes;
                            terminate.Index = currentNode.Parent.Child.Count;
                            terminate.Parent = currentNode.Parent;
                            terminate.Tag = tag;
                            terminate.Value = "";
                            terminate.Line = linenumber;
                            terminate.Type = XMLParser.XML_NODE_TERMINATE;
                            currentNode.Parent.Child.Add(terminate);
                        }

                        // reflect that the topmost node on the stack has been completed.
                        if (stack.Count < 1)
                            return XMLParser.XML_ERROR_MISMATCHED_TAG;
                        String closed = (String)stack[stack.Count - 1];

                        stack.RemoveAt(stack.Count - 1);
                        // A close tag must name the most recent open tag, or parsing stops with a
                        // mismatch. Note that a self-closed tag such as <a/> is read as a closing
                        // tag with no matching open.
                        if (closed.CompareTo(tag) != 0)
                            return XMLParser.XML_ERROR_MISMATCHED_TAG;
                                                 
                        if (stack.Count > 0)
                        {
                           // tag is set to the enclosing open tag's name. A later tag resets it on
                           // '<', so this value is not used by the next node.
                           tag = (String)stack[stack.Count - 1];
                           // go up a node level.
                           if (currentNode != null)
                               currentNode = currentNode.Parent;
                           else
                               currentNode = null;
                        }
                        else
                        {
                           tag = "";
                        }
                        
                        value = "";
                    }
                    // no close or open tag found, invalid xml.
                    else
                    {
                        return XMLParser.XML_ERROR_NONTERMINATED_TAG;
                    }

                    recordtag = false;
                    recordopen = false;
                    recordattr = false;
                }
                // special case '/' in tag e.g. <texture/>
                else if (c == '/' && recordtag != false && !recordattr )
                {
                    recordtag = false;
                    recordopen = true;
                    recordvalue = false;
                    recordattr = false;
                }
                // for tag and recording value.
                else
                {
                    // recording tag name and de-recording tag.
                    if (!recordattr && (recordtag || recordopen) )
                    {
                        // The first space after a non-empty name ends the name; after that, each
                        // space-separated token is stored as one attribute. A quoted value that
                        // contains spaces is therefore split into several tokens.
                        if (c == ' ' && tag.Length > 0)
                        {
                            // attribute found.
                            recordattr = true;
                            continue;
                        }
                        // add char to tag.
                        tag += c;
                    }

                    // recording attribute.
                    if (recordattr)
                    {
                        // found seperator, append loaded tag and start reading another one.
                        if (c == ' ')
                        {
                            if (attributeToken.Length > 0)
                                attributeTokens.Add(attributeToken);
                            attributeToken = "";
                        }
                        else
                        {
                            // add char to tag.
                            attributeToken += c;
                        }
                    }
                    // recording value.
                    else if (recordvalue)
                    {
                        // add char to value.
                        value += c;
                    }
                }
            }
            
            // check that all the tags have been terminated.
            if (stack.Count > 0)
                return XMLParser.XML_ERROR_NONTERMINATED_TAG;
            
            // Clearing currentNode here means the first NextNode after parsing returns the root.
            currentNode = null;
            return XMLParser.XML_OK;
        }

        /// <summary>
        /// Same state machine as the file version. Each byte is cast to one char, so multi-byte
        /// text arrives split into several characters. Line numbers are not recorded, and the root
        /// gets an empty attribute list instead of its own attributes. An attribute with no '='
        /// is skipped here without being logged.
        /// </summary>
        public int Parse(byte[] stream)
        {
            ArrayList stack = new ArrayList();
            // current char and current tag string.
            char c;
            String tag = "";
            // current value string.
            String value = "";
            String attributeToken = "";
            // current attribute list.
            ArrayList attributeTokens = new ArrayList();
            // booleans to tell if we are recording the tag or value.
            bool recordtag = false;
            bool recordopen = false;
            bool recordvalue = false;
            bool recordattr = false;
            // go through each char in the stream.
            int counter = 0;
            while( counter < stream.Length )
            {                               
                c = (char)stream[counter];
                counter++;
                // start of a tag (open).
                if(  c == '<' ) 
                {
                    // start recording tag
                    recordtag = true;
                    recordopen = false;
                    recordvalue = false;
                    recordattr = false;
                    attributeTokens = new ArrayList();
                    tag = "";
                    attributeToken = "";
                }
                // end of a tag.
                else if( c == '>' )
                {
                    if(attributeToken.Length > 0)
                       attributeTokens.Add(attributeToken);                    
                    
                    // work out the attributes.
                    ArrayList attributes = new ArrayList();
                    if(attributeTokens.Count > 0)
                    {
                        for(int i = 0; i < attributeTokens.Count; i++)
                        {
                            String str = (String)attributeTokens[i];
                            if(str.IndexOf('=') < 0)
                                continue;
                            XMLAttribute attr = new XMLAttribute(str.Substring(0, str.IndexOf('=')), str.Substring(str.IndexOf('=') + 1));
                            for(int j = attr.Value.Length - 1; j >= 0; j--)
                                if(attr.Value[j] == '"')
                                    attr.Value = attr.Value.Remove(j, 1);
                            attributes.Add(attr);
                        }
                    }
                    
                    // found an 'open' tag e.g. <texture>
                    if( recordtag ) 
                    {
                        recordvalue = true;
                        // indicate that a new node has been added to the tree.
                        stack.Add(tag);
                        if(root != null)
                        {
                            if(currentNode == null)
                                currentNode = root;
                            // add a node to the current node.
                            int nodepos = currentNode.Child.Count;
                            XMLNode node = new XMLNode();
                            node.Index = nodepos;
                            node.Child = new ArrayList();
                            node.Attribute = attributes;
                            node.Parent = currentNode;
                            node.Tag = tag;
                            node.Value = "";
                            node.Type = XMLParser.XML_NODE_ELEMENT;
                            currentNode.Child.Add(node);
                            // set the current node to the node that was added on.
                            currentNode = (XMLNode)currentNode.Child[currentNode.Child.Count - 1];
                        }
                        else
                        {
                            // its the root node.
                            root = new XMLNode();
                            root.Index = 0;
                            root.Attribute = new ArrayList();
                            root.Child = new ArrayList();
                            root.Parent = null;
                            root.Tag = tag;
                            root.Value = "";
                            root.Type = XMLParser.XML_NODE_ELEMENT;
                            currentNode = root;
                        }
                        value = "";
                    }
                    // found a 'close' tag e.g. </texture>
                    else if( recordopen ) 
                    {
                        // found a value for the current tree node.
                        if(value.Length > 0)
                        {
                            currentNode.Value = value;
                            currentNode.Type = XMLParser.XML_NODE_VALUE;
                        }
                        // add a terminate node to the parent node of this level (attributes included).
                        if(currentNode.Parent != null)
                        {
                            XMLNode terminate = new XMLNode();
                            terminate.Child = new ArrayList();
                            terminate.Attribute = attributes;
                            terminate.Index = currentNode.Parent.Child.Count;
                            terminate.Parent = currentNode.Parent;
                            terminate.Tag = tag;
                            terminate.Value = "";
                            terminate.Type = XMLParser.XML_NODE_TERMINATE;
                            currentNode.Parent.Child.Add(terminate);
                        }
                        
                        // reflect that the topmost node on the stack has been completed.
                        if(stack.Count < 1)
                            return XMLParser.XML_ERROR_MISMATCHED_TAG;
                        String closed = (String)stack[stack.Count - 1];
                        stack.RemoveAt(stack.Count - 1);
                        if(closed.CompareTo(tag) != 0)
                            return XMLParser.XML_ERROR_MISMATCHED_TAG;
                                                 
                        if(stack.Count > 0)
                        {
                           tag = (String)stack[stack.Count - 1];
                           // go up a node level.
                           if(currentNode != null)
                               currentNode = currentNode.Parent;
                           else
                               currentNode = null;
                        }
                        else
                        {                           
                           tag = "";
                        }                        
                        value = "";
                    }
                    // no close or open tag found, invalid xml.
                    else
                    {
                        return XMLParser.XML_ERROR_NONTERMINATED_TAG;
                    }

                    recordtag = false; 
                    recordopen = false;
                    recordattr = false;
                }
                // special case '/' in tag e.g. <texture/>
                else if( c == '/' && recordtag != false && !recordattr ) 
                {
                    recordtag = false;
                    recordopen = true;
                    recordvalue = false;
                    recordattr = false;
                }
                // for tag and recording value.
                else 
                {
                    // recording tag name.
                    if(!recordattr && (recordtag || recordopen))
                    {
                        if(c == ' ' && tag.Length > 0)
                        {
                            // attribute found.
                            recordattr = true;
                            continue;
                        }
                        // add char to tag.
                        tag += c;                     
                    }
                    
                    // recording attribute.
                    if(recordattr)
                    {
                        // found seperator, append loaded tag and start reading another one.
                        if(c == ' ')
                        {
                            if(attributeToken.Length > 0)
                               attributeTokens.Add(attributeToken);
                            attributeToken = "";
                        }
                        else 
                        {
                           // add char to tag.
                            attributeToken += c;
                        }
                    }
                    // recording value.
                    else if( recordvalue ) 
                    {                
                        // add char to value.    
                        value += c; 
                    }  
                }
            }

            // check that all the tags have been terminated.
            if(stack.Count > 0)
                return XMLParser.XML_ERROR_NONTERMINATED_TAG;
            
            currentNode = null;
            return XMLParser.XML_OK;
        }

		public XMLNode Root
        {
			get
            {
				 return root;
			}
		}

        /// <summary>
        /// Throws if currentNode is null, which is the case right after a successful Parse.
        /// </summary>
        public XMLNode PreviousNode
        {
            get
            {
                return currentNode.Parent;
            }
        }

		/// <summary>
		/// Depth-first, pre-order walk that includes terminate nodes. The first call starts at the
		/// root. Each call moves to the first child if there is one, otherwise to the next sibling
		/// of the nearest ancestor that has one.
		/// </summary>
		public XMLNode NextNode
        {
			get
            {
                if (currentNode == null)
                {
                    currentNode = root;
                    return currentNode;
                }

                // has children.
                XMLNode node;
                if (currentNode.Child.Count > 0)
                {
                    node = (XMLNode)currentNode.Child[0];
                    currentNode = node;
                    return node;
                }

                // no children.
                int position = -1;
                bool found = false;
                XMLNode nextNode = null;
                while (currentNode != null && !found)
                {
                    position = currentNode.Index;
                    currentNode = currentNode.Parent;
                    // Returned as-is when the climb ends without a sibling. It reaches null once
                    // the walk passes above the root, and that null return means the walk is over.
                    // Because currentNode is then null as well, the next call starts again from
                    // the root.
                    nextNode = currentNode;
                    if (currentNode != null && position + 1 < currentNode.Child.Count)
                    {
                        nextNode = (XMLNode)currentNode.Child[position + 1];
                        currentNode = nextNode;
                        found = true;
                    }
                }
                return nextNode;   
            }
		}

        public XMLNode CurrentNode
        {
            get
            {
                return currentNode;
            }
        }
        #endregion methods
    }
}
