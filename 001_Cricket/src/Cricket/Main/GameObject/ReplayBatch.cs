/*
 * Captures one highlight moment of a match and stores it in a fixed binary layout: the commentary
 * line, team and player names, and frame lists for the ball, batsmen, fielders, keeper, bowler,
 * stumps and umpires, plus camera offsets and wait times. The GameInstance constructor takes a
 * snapshot of the live replay buffers, Write serialises a batch, and the static Read rebuilds one
 * by walking the fields in exactly the same order. Text fields go through Pad and the width-based
 * Read, so each name takes a set number of characters. Frame lists keep their null slots as a 0
 * flag byte, so frame positions survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;

using Cricket.Utility.Maths;
using Utility.Graphics;

namespace Cricket.Main.GameObject {
    public class ReplayBatch {
        /// <summary>
        /// Stored as its Int32 value, so reordering or inserting members changes what existing
        /// files decode to.
        /// </summary>
        public enum Highlight {
            Four,
            Six,
            Wicket,
            Milestone
        }

        public Highlight Type {
            get;
            set;
        }

        public float Time {
            get;
            set;
        }

        public string Comment {
            get;
            set;
        }

        public string BattingTeam {
            get;
            set;
        }

        public string BowlingTeam {
            get;
            set;
        }

        public string BowlerName {
            get;
            set;
        }

        public string KeeperName {
            get;
            set;
        }

        /// <summary>
        /// Holds two entries in every constructor path and in Read, one per batsman, in the same
        /// order as Batsman.
        /// </summary>
        public string[] BatsmanName {
            get;
            set;
        }

        /// <summary>
        /// One name per fielder; Write stores its length separately from Fielder's, and the
        /// GameInstance constructor sizes both from instance.Fielders.
        /// </summary>
        public string[] FielderName {
            get;
            set;
        }

        public List<BallReplay> Ball {
            get;
            set;
        }

        /// <summary>
        /// Right-pads with spaces to the fixed field width. Longer text is cut to the width, so the
        /// record keeps its fixed size.
        /// </summary>
        public static char[] Pad(string txt, int width) {
            if (txt.Length > width) {
                txt = txt.Substring(0, width);
            }

            while (txt.Length < width) {
                txt += " ";
            }

            // Returning chars rather than a string matters, because BinaryWriter.Write(char[])
            // writes no length prefix, and Read(BinaryReader, int) expects exactly width
            // characters and nothing else; a null txt throws at the Length check above.
            char[] result = new char[txt.Length];

            for (int i = 0; i < txt.Length; ++i) {
                result[i] = txt[i];
            }

            return result;
        }

        /// <summary>
        /// Reads the width characters that Pad wrote and trims the padding; Trim also strips
        /// leading spaces, so text that began with spaces comes back shorter. If the stream ends
        /// early, ReadChars returns fewer characters and the index loop throws.
        /// </summary>
        public static string Read(BinaryReader rep, int width) {
            char[] chars = rep.ReadChars(width);

            string res = "";

            for (int i = 0; i < width; ++i) {
                res += chars[i];
            }

            return res.Trim();
        }

        /// <summary>
        /// Frame lists indexed as [batsman][frame], with two slots matching BatsmanName.
        /// </summary>
        public List<PlayerReplay>[] Batsman {
            get;
            set;
        }

        public List<PlayerReplay>[] Fielder {
            get;
            set;
        }

        public List<PlayerReplay> Keeper {
            get;
            set;
        }

        public List<PlayerReplay> Bowler {
            get;
            set;
        }

        /// <summary>
        /// Two sets of stumps, each with its own frame list.
        /// </summary>
        public List<StumpsReplay>[] Stump {
            get;
            set;
        }

        public List<PlayerReplay>[] Umpire {
            get;
            set;
        }

        public List<Vector2D> Camera {
            get;
            set;
        }

        public List<float> WaitTimes {
            get;
            set;
        }

        /// <summary>
        /// Must consume fields in the same order and widths that Write produced, so any change on
        /// one side must be mirrored on the other. Every frame list is a count followed, for each
        /// frame, by a flag byte: 1 means a record follows, and any other value adds a null.
        /// </summary>
        public static ReplayBatch Read(BinaryReader rep) {
            ReplayBatch b = new ReplayBatch();

            b.Type = (ReplayBatch.Highlight)rep.ReadInt32();
            b.Time = rep.ReadSingle();
            // These widths must equal those in Write: 512 for the comment, 32 for each team and 64
            // for each person's name.
            b.Comment = ReplayBatch.Read(rep, 512);
            b.BattingTeam = ReplayBatch.Read(rep, 32);
            b.BowlingTeam = ReplayBatch.Read(rep, 32);
            b.BowlerName = ReplayBatch.Read(rep, 64);
            b.KeeperName = ReplayBatch.Read(rep, 64);

            b.BatsmanName = new string[2];
            b.BatsmanName[0] = ReplayBatch.Read(rep, 64);
            b.BatsmanName[1] = ReplayBatch.Read(rep, 64);

            int length = rep.ReadInt32();
            // The fielder count comes from the stream, so the name array matches whatever team
            // size was written.
            b.FielderName = new string[length];

            for (int f = 0; f < length; ++f) {
                b.FielderName[f] = ReplayBatch.Read(rep, 64);
            }


            length = rep.ReadInt32();

            for (int f = 0; f < length; ++f) {
                if (rep.ReadByte() == 1) {
                    // Appends to the empty list the default constructor created.
                    b.Ball.Add(BallReplay.Read(rep));
                } else {
                    b.Ball.Add(null);
                }
            }

            // Batsman, Stump and Umpire are fixed two-slot arrays from the constructor; only their
            // lists are created here.
            for (int i = 0; i < 2; ++i) {
                length = rep.ReadInt32();
                b.Batsman[i] = new List<PlayerReplay>();

                for (int f = 0; f < length; ++f) {
                    if (rep.ReadByte() == 1) {
                        b.Batsman[i].Add(PlayerReplay.Read(rep));
                    } else {
                        b.Batsman[i].Add(null);
                    }
                }
            }

            length = rep.ReadInt32();
            // Fielder is null after the default constructor and is sized here from the stream;
            // this count is read separately from the fielder name count above.
            b.Fielder = new List<PlayerReplay>[length];

            for (int i = 0; i < length; ++i) {
                int frameCount = rep.ReadInt32();
                b.Fielder[i] = new List<PlayerReplay>();

                for (int f = 0; f < frameCount; ++f) {
                    if (rep.ReadByte() == 1) {
                        b.Fielder[i].Add(PlayerReplay.Read(rep));
                    } else {
                        b.Fielder[i].Add(null);
                    }
                }
            }

            length = rep.ReadInt32();

            for (int f = 0; f < length; ++f) {
                if (rep.ReadByte() == 1) {
                    b.Keeper.Add(PlayerReplay.Read(rep));
                } else {
                    b.Keeper.Add(null);
                }
            }

            length = rep.ReadInt32();

            for (int f = 0; f < length; ++f) {
                if (rep.ReadByte() == 1) {
                    b.Bowler.Add(PlayerReplay.Read(rep));
                } else {
                    b.Bowler.Add(null);
                }
            }

            for (int i = 0; i < 2; ++i) {
                length = rep.ReadInt32();
                b.Stump[i] = new List<StumpsReplay>();

                for (int f = 0; f < length; ++f) {
                    if (rep.ReadByte() == 1) {
                        b.Stump[i].Add(StumpsReplay.Read(rep));
                    } else {
                        b.Stump[i].Add(null);
                    }
                }
            }

            for (int i = 0; i < 2; ++i) {
                length = rep.ReadInt32();
                b.Umpire[i] = new List<PlayerReplay>();

                for (int f = 0; f < length; ++f) {
                    if (rep.ReadByte() == 1) {
                        b.Umpire[i].Add(PlayerReplay.Read(rep));
                    } else {
                        b.Umpire[i].Add(null);
                    }
                }
            }

            // Camera and WaitTimes are plain counted lists with no flag bytes.
            length = rep.ReadInt32();
            b.Camera = new List<Vector2D>();

            for (int f = 0; f < length; ++f) {
                // C# evaluates arguments left to right, so X is read before Y, matching the order
                // Write uses.
                b.Camera.Add(new Vector2D(rep.ReadSingle(), rep.ReadSingle()));
            }


            length = rep.ReadInt32();
            b.WaitTimes = new List<float>();

            for (int f = 0; f < length; ++f) {
                b.WaitTimes.Add(rep.ReadSingle());
            }

            return b;
        }

        /// <summary>
        /// Mirror of Read. A batch made by the default constructor without Read still has a null
        /// Fielder and null lists in its two-slot arrays, so it cannot be written, and Pad throws
        /// on any null name.
        /// </summary>
        public void Write(BinaryWriter rep) {
            rep.Write((int)(this.Type));
            rep.Write(this.Time);
            rep.Write(ReplayBatch.Pad(this.Comment, 512));
            rep.Write(ReplayBatch.Pad(this.BattingTeam, 32));
            rep.Write(ReplayBatch.Pad(this.BowlingTeam, 32));
            rep.Write(ReplayBatch.Pad(this.BowlerName, 64));
            rep.Write(ReplayBatch.Pad(this.KeeperName, 64));

            rep.Write(ReplayBatch.Pad(this.BatsmanName[0], 64));
            rep.Write(ReplayBatch.Pad(this.BatsmanName[1], 64));
            // The fielder name count goes first, because Read sizes FielderName from it before
            // reading the names.
            rep.Write(this.FielderName.Length);

            for (int i = 0; i < this.FielderName.Length; ++i) {
                rep.Write(ReplayBatch.Pad(this.FielderName[i], 64));
            }

            // Each frame gets a 1 followed by its record, or a lone 0 for a null slot, so Read can
            // restore the gaps.
            rep.Write(this.Ball.Count);

            for (int i = 0; i < this.Ball.Count; ++i) {
                if (this.Ball[i] != null) {
                    rep.Write((byte)1);
                    this.Ball[i].Write(rep);
                } else {
                    rep.Write((byte)0);
                }
            }

            for (int b = 0; b < 2; ++b) {
                rep.Write(this.Batsman[b].Count);

                for (int i = 0; i < this.Batsman[b].Count; ++i) {
                    if (this.Batsman[b][i] != null) {
                        rep.Write((byte)1);
                        this.Batsman[b][i].Write(rep);
                    } else {
                        rep.Write((byte)0);
                    }
                }
            }

            // An outer count of fielders comes first, then each fielder's own frame count, so
            // fielders may have different frame totals.
            rep.Write(this.Fielder.Length);

            for (int f = 0; f < this.Fielder.Length; ++f) {
                rep.Write(this.Fielder[f].Count);

                for (int i = 0; i < this.Fielder[f].Count; ++i) {
                    if (this.Fielder[f][i] != null) {
                        rep.Write((byte)1);
                        this.Fielder[f][i].Write(rep);
                    } else {
                        rep.Write((byte)0);
                    }
                }
            }

            rep.Write(this.Keeper.Count);

            for (int i = 0; i < this.Keeper.Count; ++i) {
                if (this.Keeper[i] != null) {
                    rep.Write((byte)1);
                    this.Keeper[i].Write(rep);
                } else {
                    rep.Write((byte)0);
                }
            }

            rep.Write(this.Bowler.Count);

            for (int i = 0; i < this.Bowler.Count; ++i) {
                if (this.Bowler[i] != null) {
                    rep.Write((byte)1);
                    this.Bowler[i].Write(rep);
                } else {
                    rep.Write((byte)0);
                }
            }

            for (int s = 0; s < 2; ++s) {
                rep.Write(this.Stump[s].Count);

                for (int i = 0; i < this.Stump[s].Count; ++i) {
                    if (this.Stump[s][i] != null) {
                        rep.Write((byte)1);
                        this.Stump[s][i].Write(rep);
                    } else {
                        rep.Write((byte)0);
                    }
                }
            }

            for (int s = 0; s < 2; ++s) {
                rep.Write(this.Umpire[s].Count);

                for (int i = 0; i < this.Umpire[s].Count; ++i) {
                    if (this.Umpire[s][i] != null) {
                        rep.Write((byte)1);
                        this.Umpire[s][i].Write(rep);
                    } else {
                        rep.Write((byte)0);
                    }
                }
            }

            // Each camera entry is two floats, with no flag byte.
            rep.Write(this.Camera.Count);

            for (int i = 0; i < this.Camera.Count; ++i) {
                rep.Write(this.Camera[i].X);
                rep.Write(this.Camera[i].Y);
            }

            rep.Write(this.WaitTimes.Count);

            for (int i = 0; i < this.WaitTimes.Count; ++i) {
                rep.Write((float)(this.WaitTimes[i]));
            }
        }

        /// <summary>
        /// Used by Read: Ball, Keeper, Bowler, Camera and WaitTimes start empty, while Fielder
        /// stays null and the two-slot arrays hold null lists until Read fills them.
        /// </summary>
        public ReplayBatch() {
            this.Ball = new List<BallReplay>();
            this.Batsman = new List<PlayerReplay>[2];
            this.Fielder = null;
            this.Keeper = new List<PlayerReplay>();
            this.Bowler = new List<PlayerReplay>();
            this.Stump = new List<StumpsReplay>[2];
            this.Umpire = new List<PlayerReplay>[2];
            this.WaitTimes = new List<float>();
            this.Camera = new List<Vector2D>();
        }

        /// <summary>
        /// Builds a snapshot of the current ball from the live game: names come from the players
        /// and teams, and every non-null replay frame is passed through Copy. Null frames stay in
        /// place, so positions line up as they do in the source lists.
        /// </summary>
        public ReplayBatch(GameInstance instance) {
            this.Time = TimeManager.Instance.Time;

            this.Comment = "";

            // Extract the timestamp
            float t = 0;
            // Walks the current innings' commentary backwards to the newest line whose first
            // space-separated word parses as a float. Example: for ["Over 3", "12.4 FOUR!", "what
            // a shot"] the walk starts at index 2, fails on "what", stops at 1 and keeps "12.4
            // FOUR!".
            int index = instance.InningStatistics[instance.InningNumber].Commentary.Count - 1;

            // The loop never tests entry 0, so when no line has a timestamp the first line is
            // used; an empty list gives index -1, and the lookup below throws.
            while (index > 0) {
                if (float.TryParse(instance.InningStatistics[instance.InningNumber].Commentary[index].Split(' ')[0], out t) == true) {
                    break;
                }

                --index;
            }

            this.Comment += instance.InningStatistics[instance.InningNumber].Commentary[index];

            this.BattingTeam = TeamManager.Instance.BattingTeam;
            this.BowlingTeam = TeamManager.Instance.BowlingTeam;

            this.BowlerName = instance.Bowler.Name;
            this.KeeperName = instance.WicketKeeper.Name;

            this.BatsmanName = new string[2];
            this.BatsmanName[0] = instance.Batsman[0].Name;
            this.BatsmanName[1] = instance.Batsman[1].Name;

            // FielderName and Fielder both use instance.Fielders, so the two counts Write stores
            // agree for captured batches.
            this.FielderName = new string[instance.Fielders];

            for (int i = 0; i < instance.Fielders; ++i) {
                this.FielderName[i] = instance.Fielder[i].Name;
            }

            this.Ball = new List<BallReplay>();
            this.Batsman = new List<PlayerReplay>[2];
            this.Fielder = new List<PlayerReplay>[instance.Fielders];
            this.Keeper = new List<PlayerReplay>();
            this.Bowler = new List<PlayerReplay>();
            this.Stump = new List<StumpsReplay>[2];
            this.Umpire = new List<PlayerReplay>[2];
            this.Camera = new List<Vector2D>();
            this.WaitTimes = new List<float>();

            // Each camera offset goes through Copy; wait times are floats and are added by value.
            for (int i = 0; i < instance.Offset.Count; ++i) {
                this.Camera.Add(instance.Offset[i].Copy());
            }

            for (int i = 0; i < instance.WaitTimes.Count; ++i) {
                this.WaitTimes.Add(instance.WaitTimes[i]);
            }

            // The ball replay comes from the shared Ball.Instance, not from the game instance.
            for (int i = 0; i < Cricket.Main.GameObject.Ball.Instance.Replay.Count; ++i) {
                if (Cricket.Main.GameObject.Ball.Instance.Replay[i] != null) {
                    this.Ball.Add((BallReplay)(Cricket.Main.GameObject.Ball.Instance.Replay[i].Copy()));
                } else {
                    this.Ball.Add(null);
                }
            }

            for (int b = 0; b < 2; ++b) {
                this.Batsman[b] = new List<PlayerReplay>();

                for (int i = 0; i < instance.Batsman[b].Replay.Count; ++i) {
                    if (instance.Batsman[b].Replay[i] != null) {
                        this.Batsman[b].Add((PlayerReplay)(instance.Batsman[b].Replay[i].Copy()));
                    } else {
                        this.Batsman[b].Add(null);
                    }
                }
            }

            for (int f = 0; f < instance.Fielders; ++f) {
                this.Fielder[f] = new List<PlayerReplay>();

                for (int i = 0; i < instance.Fielder[f].Replay.Count; ++i) {
                    if (instance.Fielder[f].Replay[i] != null) {
                        this.Fielder[f].Add((PlayerReplay)(instance.Fielder[f].Replay[i].Copy()));
                    } else {
                        this.Fielder[f].Add(null);
                    }
                }
            }

            this.Keeper = new List<PlayerReplay>();

            for (int i = 0; i < instance.WicketKeeper.Replay.Count; ++i) {
                if (instance.WicketKeeper.Replay[i] != null) {
                    this.Keeper.Add((PlayerReplay)(instance.WicketKeeper.Replay[i].Copy()));
                } else {
                    this.Keeper.Add(null);
                }
            }

            this.Bowler = new List<PlayerReplay>();

            for (int i = 0; i < instance.Bowler.Replay.Count; ++i) {
                if (instance.Bowler.Replay[i] != null) {
                    this.Bowler.Add((PlayerReplay)(instance.Bowler.Replay[i].Copy()));
                } else {
                    this.Bowler.Add(null);
                }
            }

            for (int s = 0; s < 2; ++s) {
                this.Stump[s] = new List<StumpsReplay>();

                for (int i = 0; i < instance.Stumps[s].Replay.Count; ++i) {
                    if (instance.Stumps[s].Replay[i] != null) {
                        this.Stump[s].Add((StumpsReplay)(instance.Stumps[s].Replay[i].Copy()));
                    } else {
                        this.Stump[s].Add(null);
                    }
                }
            }

            for (int u = 0; u < 2; ++u) {
                this.Umpire[u] = new List<PlayerReplay>();

                for (int i = 0; i < instance.Umpires[u].Replay.Count; ++i) {
                    if (instance.Umpires[u].Replay[i] != null) {
                        this.Umpire[u].Add((PlayerReplay)(instance.Umpires[u].Replay[i].Copy()));
                    } else {
                        this.Umpire[u].Add(null);
                    }
                }
            }
        }
    }
}
