/*
 * Keeps one Archive per file name behind a single lazily created instance, so callers across the
 * program share the same open streams for a name. An archive stays in the table, in whatever mode
 * it was first opened, until CloseArchive closes it and drops the name.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;


namespace Resources.Archives
{
    public class ArchiveManager
    {
        private ArchiveManager()
        {
            archiveList = new Hashtable();
        }

        
        public static ArchiveManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new ArchiveManager();
                }
                return manager;
            }
        }


        /// <summary>
        /// A name already in the table returns the stored Archive untouched, whatever mode it was
        /// opened in. For example, CreateArchive after OpenArchive on the same name gives back the
        /// reader and creates no files.
        /// </summary>
        public Archive OpenArchive(string filename)
        {
            if (archiveList.ContainsKey(filename) == false)
            {
                Archive archive = new Archive();
                archive.Open(filename);
                archiveList.Add(filename, archive);
            }

            return (Archive)archiveList[filename];
        }


        public Archive CreateArchive(string filename)
        {
            if (archiveList.ContainsKey(filename) == false)
            {
                Archive archive = new Archive();
                archive.Create(filename);
                archiveList.Add(filename, archive);
            }

            return (Archive)archiveList[filename];
        }


        public Archive AppendArchive(string filename)
        {
            if (archiveList.ContainsKey(filename) == false)
            {
                Archive archive = new Archive();
                archive.Append(filename);
                archiveList.Add(filename, archive);
            }

            return (Archive)archiveList[filename];
        }


        /// <summary>
        /// Returns null for a name not in the table, whereas the three methods above open it.
        /// </summary>
        public Archive GetArchive(string filename)
        {
            if (archiveList.ContainsKey(filename) == true)
            {
                return (Archive)archiveList[filename];
            }

            return null;
        }



        /// <summary>
        /// Removing the name means a later OpenArchive reads the files from disk again; an unknown
        /// name does nothing.
        /// </summary>
        public void CloseArchive(string filename)
        {
            if (archiveList.ContainsKey(filename) == true)
            {
                ((Archive)archiveList[filename]).Close();
                archiveList.Remove(filename);               
            }
        }


        private static ArchiveManager manager;
        private Hashtable archiveList;
    }
}
