/*
 * Entry point that shows the ShotEditor form modally on an STA thread and returns once it closes.
 */
using System;
using System.Data.SQLite;

using Ionic.Zlib;
using Ionic.Zip;



namespace Cricket.Main {
    public class EditorShots {
		[STAThread]
        public static void Main(String [] args) {
            ShotEditor s = new ShotEditor();
            s.ShowDialog();
        }
    }
}
