/*
 * Entry point that opens the game data dialog modally and returns when it closes.
 */
using System.Windows.Forms;

namespace Cricket.Main
{
    class Importer
    {
        [System.STAThread]
        public static void Main(string[] args)
        {
            GameData frmGameData = new GameData();
            frmGameData.ShowDialog();
        }
    }
}
