using System;
using System.Data.SQLite;

using Ionic.Zlib;
using Ionic.Zip;



namespace Cricket.Main {
    /// <summary>
    /// Entry point that runs the editor form as a modal window.
    /// </summary>
    public class EditorGame {
		[STAThread]
        public static void Main(String [] args) {
            //  Create a new instance of the editor form
            Editor e = new Editor();

            //  Display the form, and halt execution until its closed
            e.ShowDialog();
        }
    }
}
