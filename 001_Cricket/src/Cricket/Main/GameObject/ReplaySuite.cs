/*
 * Records replay batches to a binary file with a companion offset index, and reads them back one
 * at a time. In create mode, each Update call turns the current game instance into a batch and
 * fills the header fields from the first call only. Save then appends that batch, adds its
 * starting byte position to Offsets and rewrites the whole index file. Open reads the header and
 * loads the index, so Load can seek straight to the batch chosen by Marker. Close decides whether
 * the files are kept, or deleted when nothing was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main.GameObject {
    public class ReplaySuite {
        public List<ReplayBatch> Replays { get; set; }
        public GameInstance.GameMode Mode { get; set; }
        public string Location { get; set; }
        public string Team1 { get; set; }
        public string Team2 { get; set; }
        public string[] Umpire { get; set; }
        /// <summary>
        /// Becomes true once the header fields are known, either copied from an existing file or
        /// captured by the first Update, so later Update calls leave them unchanged.
        /// </summary>
        bool Set { get; set; }
        /// <summary>
        /// Byte position in the data file where each batch starts, in save order; Load picks one
        /// entry through Marker.
        /// </summary>
        public List<long> Offsets { get; set; }
        public int Marker { get; set; }
        public BinaryReader Reader { get; set; }
        public BinaryWriter Writer { get; set; }
        public string Filename { get; set; }
        public string IndexFilename { get; set; }
        /// <summary>
        /// The header is written only while this is true, and the constructor clears it when
        /// appending to an existing file so the header is not written a second time.
        /// </summary>
        bool FirstSave { get; set; }
        public int Inning { get; set; }

        public ReplaySuite(string filename, FileMode mode) {
            Replays = new List<ReplayBatch>();

            Offsets = new List<long>();
            Set = false;

            Filename = filename;
            // Replaces the last three characters with "idx", so "game.rpl" gives "game.idx"; the
            // name must have at least three characters.
            IndexFilename = filename.Remove(filename.Length - 3) + "idx";

            Umpire = new string[2];

            FirstSave = true;
            if (mode == FileMode.Create) {
                if (File.Exists(filename) == true) {
                    // When appending to an existing replay, its header and offsets are read first
                    // so that new batches continue the same index.
                    ReplaySuite suite = ReplaySuite.Open(filename);

                    if (suite != null) {

                        Mode = suite.Mode;
                        Location = suite.Location;
                        Team1 = suite.Team1;
                        Team2 = suite.Team2;
                        Umpire[0] = suite.Umpire[0];
                        Umpire[1] = suite.Umpire[1];
                        Set = true;
                        Offsets = suite.Offsets;

                        FirstSave = false;

                        Inning = suite.Inning;

                        // With ignore false and a non-empty file, Close only closes the reader and
                        // keeps the file.
                        suite.Close(false);
                    }
                }

                // Append opens or creates the file at its end, so the offsets recorded in Save are
                // absolute positions that follow any existing data.
                Writer = new BinaryWriter(new FileStream(filename, FileMode.Append));
                Writer.Seek((int)Writer.BaseStream.Length, SeekOrigin.Begin);
                Reader = null;
            } else if (mode == FileMode.Open) {
                Reader = new BinaryReader((Stream)new FileStream(filename, mode));
                Writer = null;
            }
        }

        /// <summary>
        /// Left-pads with '0' until the string is w characters long: Pad("7", 3) gives "007", and a
        /// string already w or longer is returned unchanged.
        /// </summary>
        private string Pad(string v, int w) {
            for (; v.Length < w; v = "0" + v);
            return v;
        }

        /// <summary>
        /// Closes the streams, then measures the file on disk. It returns true (file kept) only
        /// when ignore is false and the file holds data. An empty file is deleted together with its
        /// index unless closing a stream threw. With ignore true and a non-empty file it returns
        /// false and deletes nothing. If the file cannot be opened for measuring, length stays 0
        /// and deletion is attempted.
        /// </summary>
        public bool Close(bool ignore = false) {
            long length = 0;
            bool failed = false;

            try {
                if (Writer != null) Writer.Close();
                if (Reader != null) Reader.Close();
            }
            catch (Exception) { failed = true; }

            try {
                using (FileStream fs = new FileStream(Filename, FileMode.Open)) {
                    length = fs.Length;
                }
            } catch (Exception) { }

            if (ignore == false && length > 0) return true;

            if (length == 0 && failed == false) {
                try {
                    File.Delete(Filename);
                    File.Delete(IndexFilename);
                } catch (Exception) { }
            }

            return false;
        }

        private void CreateIndex() {
            // Index layout is an Int32 count followed by one Int64 per offset. It is rewritten in
            // full on every save so it always matches Offsets.
            using (BinaryWriter writer = new BinaryWriter(new FileStream(IndexFilename, FileMode.Create))) {
                writer.Write(Offsets.Count);
                for (int i = 0; i < Offsets.Count; i++) writer.Write(Offsets[i]);
            }
        }

        private void LoadIndex() {
            // Replaces any offsets already held; the index file must exist or the FileStream
            // constructor throws.
            Offsets = new List<long>();

            using (BinaryReader reader = new BinaryReader(new FileStream(IndexFilename, FileMode.Open))) {
                int num = reader.ReadInt32();
                for (int i = 0; i < num; i++)
                    Offsets.Add(reader.ReadInt64());
            }
        }

        public void Update(GameInstance instance, ReplayBatch.Highlight type) {
            ReplayBatch batch = new ReplayBatch(instance);

            // A new batch whose Comment equals the last stored one replaces it in memory instead
            // of being added twice; the earlier copy already written to the file stays, since Save
            // only appends.
            if (Replays.Count > 0) {
                if (Replays[Replays.Count - 1].Comment == batch.Comment) {
                    Replays.RemoveAt(Replays.Count - 1);
                }
            }

            Replays.Add(batch);
            Replays[Replays.Count - 1].Type = type;

            // Header fields come from the first recorded instance only, with the teams taken as
            // the batting and bowling sides at that moment.
            if (Set == false) {
                Location = instance.PitchDescription.Name;
                Mode = instance.Mode;
                Team1 = TeamManager.Instance.BattingTeam;
                Team2 = TeamManager.Instance.BowlingTeam;
                Umpire = new string[] { instance.OfficiatingUmpires[0], instance.OfficiatingUmpires[1] };

                Set = true;

                Inning = instance.InningNumber;
            }

            Save();
        }

        public int Batches {
            get { return Offsets.Count; }
        }

        /// <summary>
        /// Needs a suite opened for reading and Marker in 0..Batches-1; otherwise Reader is null or
        /// the Offsets lookup throws.
        /// </summary>
        public ReplayBatch Load() {
            Reader.BaseStream.Seek(Offsets[Marker], SeekOrigin.Begin);
            ReplayBatch batch = ReplayBatch.Read(Reader);

            return batch;
        }

        public static ReplaySuite Open(string filename) {
            ReplaySuite suite = new ReplaySuite(filename, FileMode.Open);

            // Header layout is Int32 mode, five strings 64 wide, then Int32 inning. The batch
            // count Save writes after the inning is not read here, because batches are found
            // through the index offsets. An empty file is closed, which deletes it and its index,
            // and null is returned.
            if (suite.Reader.BaseStream.Length > 0) {
                suite.Mode = (GameInstance.GameMode)suite.Reader.ReadInt32();
                suite.Location = ReplayBatch.Read(suite.Reader, 64);
                suite.Team1 = ReplayBatch.Read(suite.Reader, 64);
                suite.Team2 = ReplayBatch.Read(suite.Reader, 64);
                suite.Umpire[0] = ReplayBatch.Read(suite.Reader, 64);
                suite.Umpire[1] = ReplayBatch.Read(suite.Reader, 64);
                suite.Inning = suite.Reader.ReadInt32();
            } else { suite.Close(); return null; }

            suite.LoadIndex();

            return suite;
        }

        public void Save() {
            // Exceptions are caught and their message written to the console, so callers of Update
            // never see a failed save.
            try {
                if (FirstSave) {
                    Writer.Write((int)Mode);

                    Writer.Write(ReplayBatch.Pad(Location, 64));
                    Writer.Write(ReplayBatch.Pad(Team1, 64));
                    Writer.Write(ReplayBatch.Pad(Team2, 64));
                    Writer.Write(ReplayBatch.Pad(Umpire[0], 64));
                    Writer.Write(ReplayBatch.Pad(Umpire[1], 64));

                    Writer.Write(Inning);

                    Writer.Write(Replays.Count);

                    FirstSave = false;
                }

                // The position is taken before writing, so the offset points at the start of this
                // batch; the index is rewritten before the batch bytes follow.
                Offsets.Add(Writer.BaseStream.Position);

                CreateIndex();

                Replays[Replays.Count - 1].Write(Writer);
            }
            catch (Exception ex) { Console.Write(ex.Message); }
        }
    }
}
