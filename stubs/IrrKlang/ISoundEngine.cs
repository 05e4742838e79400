// Stand-in for the irrKlang sound library's ISoundEngine (irrKlang .NET, namespace IrrKlang),
// which no package registry serves. It plays no audio: it only checks the file and hands back an
// ISound that keeps time as if the file were playing. Only the members the game calls exist.
using System;
using System.IO;

namespace IrrKlang
{
    public class ISoundEngine
    {
        /// <summary>
        /// Starts the file at once, not looped and not paused, like irrKlang's Play2D. Returns null
        /// when the file does not exist. Windows separators in the path are accepted.
        /// </summary>
        public ISound Play2D(string soundFileName)
        {
            string path = soundFileName.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
                return null;
            return new ISound(ReadLength(path));
        }

        /// <summary>
        /// Play length in milliseconds, read from the file: an Ogg Vorbis file gives its last
        /// granule position over its sample rate, a WAV file its data size over its byte rate.
        /// Any other file is timed as if encoded at 128 kbit/s.
        /// </summary>
        private static uint ReadLength(string path)
        {
            byte[] data = File.ReadAllBytes(path);

            if (data.Length > 40 && Match(data, 0, "OggS"))
            {
                int id = Find(data, 0, Math.Min(data.Length, 512), "\u0001vorbis");
                if (id >= 0 && id + 16 <= data.Length)
                {
                    uint rate = BitConverter.ToUInt32(data, id + 12);
                    for (int i = data.Length - 14; i >= 0; i--)
                    {
                        if (Match(data, i, "OggS"))
                        {
                            long granule = BitConverter.ToInt64(data, i + 6);
                            if (rate > 0 && granule > 0)
                                return (uint)(granule * 1000 / rate);
                            break;
                        }
                    }
                }
            }
            else if (data.Length > 44 && Match(data, 0, "RIFF") && Match(data, 8, "WAVE"))
            {
                uint byteRate = BitConverter.ToUInt32(data, 28);
                int dataChunk = Find(data, 12, data.Length - 8, "data");
                if (byteRate > 0 && dataChunk >= 0)
                    return (uint)((long)BitConverter.ToUInt32(data, dataChunk + 4) * 1000 / byteRate);
            }

            return (uint)((long)data.Length * 8 / 128);
        }

        private static bool Match(byte[] data, int offset, string text)
        {
            if (offset + text.Length > data.Length)
                return false;
            for (int i = 0; i < text.Length; i++)
            {
                if (data[offset + i] != (byte)text[i])
                    return false;
            }
            return true;
        }

        private static int Find(byte[] data, int from, int to, string text)
        {
            for (int i = from; i < to; i++)
            {
                if (Match(data, i, text))
                    return i;
            }
            return -1;
        }
    }
}
