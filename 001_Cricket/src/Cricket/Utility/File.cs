using System.IO;

namespace Cricket.Utility
{
    /// <summary>
    /// File helpers used when building per-team sprite sheets from the generic ones.
    /// </summary>
    public static class File
    {
        public static bool DoesExist(string path)
        {
            return System.IO.File.Exists(path);
        }

        public static void CopyFile(string source, string destination)
        {
            System.IO.File.Copy(source, destination, true);
        }

        /// <summary>
        /// Copies a text file, writing the given lines in place of its first lines.Length lines
        /// and keeping the rest. For example, three lines replace the sheet, sprite and texture
        /// header of a .ss file.
        /// </summary>
        public static void CopyFile(string source, string destination, string[] lines)
        {
            string[] original = System.IO.File.ReadAllLines(source);
            for (int i = 0; i < lines.Length && i < original.Length; i++)
            {
                original[i] = lines[i];
            }
            System.IO.File.WriteAllLines(destination, original);
        }
    }
}
