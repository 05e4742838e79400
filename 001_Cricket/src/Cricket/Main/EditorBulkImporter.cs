/*
 * Entry point that shows the GameData form modally and returns once it closes.
 */
using System;

namespace Cricket.Main {
    public class EditorBulkImporter {
        [STAThread]
        public static void Main(String[] args) {
            GameData g = new GameData();
            g.ShowDialog();
        }
    }
}
