/*
 * Packs files end to end into one data file and lists each one in a text index beside it, one line
 * per file giving a key, its byte length and its start offset. Create or Append must come before
 * AddFile, and Open must come before GetFile or FindFile. Close shuts whichever pair of streams
 * the latest of those calls opened. The offset field serves both modes: while writing it is where
 * the next file will start, and while reading it is the current position in the data stream.
 */
using System;
using System.IO;
using System.Collections;


namespace Resources.Archives
{
    public class Archive
    {
        public Archive() { }

        
        /// <summary>
        /// Only the path-based AddFile reads this; it deletes the source file after copying its
        /// bytes into the archive.
        /// </summary>
        public bool DeleteFiles
        {
            get { return delete; }
            set { delete = value; }
        }


        public void Create(string filename)
        {
            offset = 0; writing = true;

            archiveName = filename;

            fileList = new Hashtable();

            writerPAK = new BinaryWriter(new FileStream(ArchiveFilename, FileMode.Create));
            writerIDX = new StreamWriter(IndexFilename);            
        }


        /// <summary>
        /// Opening and then closing reads the existing index into fileList and leaves offset at the
        /// end of its last entry, so files added next continue from there instead of from zero.
        /// </summary>
        public void Append(string filename)
        {
            Open(filename);
            Close();

            writing = true;

            archiveName = filename;

            writerPAK = new BinaryWriter(new FileStream(ArchiveFilename, FileMode.Append));
            writerIDX = new StreamWriter(IndexFilename, true);
        }


        public void Open(string filename)
        {
            offset = 0; writing = false;

            archiveName = filename;

            fileList = new Hashtable();

            readerPAK = new BinaryReader(new FileStream(ArchiveFilename, FileMode.Open));
            readerIDX = new StreamReader(IndexFilename);

            // Read Archive Index File into Memory
            while (readerIDX.Peek() != -1)
            {
                string line = readerIDX.ReadLine();
                string[] toks = line.Split(',');

                ArchiveEntry file = new ArchiveEntry(toks[0], int.Parse(toks[1]), int.Parse(toks[2]));
                fileList.Add(toks[0], file);

                // Offset comes from the last index line read, not the largest end seen, so the
                // index lines are expected in data order.
                offset = file.Offset + file.Size;
            }
        }

        
        public void Close()
        {
            if (writing)
            {
                writerPAK.Close();
                writerIDX.Close();
            }
            else 
            {
                readerPAK.Close();
                readerIDX.Close();
            }
        }


        public string ArchiveFilename
        {
            get { return archiveName; }
        }


        public string IndexFilename
        {
            get
            {
                // Keeps everything up to and including the last dot, so game.pak gives game.idx.
                string s = archiveName.Substring(0, archiveName.LastIndexOf(".") + 1);
                return s + "idx";
            }
        }
        
        
        public void AddFile(string filename)
        {
            BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open));
            int size = (int)br.BaseStream.Length;

            byte[] data = new byte[size];
            data = br.ReadBytes(size);

            br.Close();
            
            // The stored key is the archive name, a vertical bar and the given path, so a.png
            // added to x.pak must later be fetched as x.pak|a.png.
            writerIDX.WriteLine(this.ArchiveFilename + "|" + filename + "," + size + "," + offset);
            writerPAK.Write(data);

            offset += size;

            if (DeleteFiles == true)
                File.Delete(filename);
        }


        public void AddFile(string filename, byte[] data)
        {
            int size = data.Length;

            writerIDX.WriteLine(this.ArchiveFilename + "|" + filename + "," + size + "," + offset);
            writerPAK.Write(data);

            offset += size;
        }
        

        public byte[] GetFile(string filename)
        {
            if (fileList.ContainsKey(filename))
            {
                ArchiveEntry ae = (ArchiveEntry) fileList[filename];

                // Skipping the seek when offset already matches lets entries stored one after
                // another be read in index order without repositioning.
                if (offset != ae.Offset)
                {
                    offset = ae.Offset;
                    readerPAK.BaseStream.Seek(offset, SeekOrigin.Begin);
                }

                byte[] data = new byte[ae.Size];
                readerPAK.BaseStream.Read(data, 0, ae.Size);

                offset += ae.Size;

                return data;
            }

            return null;
        }


        public Boolean FindFile(string filename)
        {
            if (fileList.ContainsKey(filename))
            {
                return true;
            }

            return false;
        }


        private Hashtable fileList;

        private BinaryWriter writerPAK;
        private StreamWriter writerIDX;

        private BinaryReader readerPAK;
        private StreamReader readerIDX;

        private string archiveName;
        private bool writing;

        private long offset;
        private bool delete;        
    }
}
