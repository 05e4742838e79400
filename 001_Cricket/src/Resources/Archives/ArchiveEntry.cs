/*
 * Holds one index record of an archive: the entry's key, its length in bytes and where it starts
 * in the data file, as Archive.Open builds it from one index line.
 */
namespace Resources.Archives
{
    public class ArchiveEntry
    {
        /// <summary>
        /// A size and offset of -1 mark an entry not yet filled in.
        /// </summary>
        public ArchiveEntry()
        {
            filename = "";
            size = -1;
            offset = -1;
        }


        public ArchiveEntry(string newFilename, int newSize, long newOffset)
        {
            filename = newFilename;
            size = newSize;
            offset = newOffset;
        }


        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }


        public int Size
        {
            get { return size; }
            set { size = value; }
        }


        public long Offset
        {
            get { return offset; }
            set { offset = value; }
        }


        private string filename;
        private int size;
        private long offset;
    }
}
