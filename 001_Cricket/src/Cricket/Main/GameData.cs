/*
 * Shows a small dialog that moves player, team and venue data between the game's binary data files
 * and the managers' export and import routines. Each export handler loads the managers it needs
 * from disk and then calls that manager's Export. Each import handler loads the same managers,
 * calls Import with the state of the overwrite checkbox, and then saves to the path it loaded
 * from. Every handler runs in two stages, each with its own error box. If loading fails, the
 * handler returns before Export or Import can run on data that was only partly loaded.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Cricket.Main;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public partial class GameData : Form
    {
        /// <summary>
        /// When Game.PERMISSIONS is true this is the working directory; otherwise it is a
        /// CricketHeroes folder under the user's roaming application data folder.
        /// </summary>
        public static string APPFOLDER { get { return Game.PERMISSIONS ? "." : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CricketHeroes"; } }

        public GameData()
        {
            InitializeComponent();
        }

        private void button7_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Equipment always comes from the data folder under the working directory, while players
        /// come from Game.APPFOLDER. Equipment is loaded ahead of players here and in every other
        /// player and team handler.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading player data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                PlayerDescriptionManager.Instance.Export();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error exporting player data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The success message names the current working directory, not the folder the data was
            // read from.
            MessageBox.Show("Successfully export player data to: " + Directory.GetCurrentDirectory(), "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Team export repeats the equipment and player loads used for player export, then reads
        /// the teams file from the same Game.APPFOLDER data folder.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading team data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                TeamManager.Instance.Export();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error exporting team data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MessageBox.Show("Successfully export team data to: " + Directory.GetCurrentDirectory(), "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Venues need only the pitches file, which is read relative to the working directory and
        /// never from Game.APPFOLDER.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading venue data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                PitchDescriptionManager.Instance.Export();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error exporting venue data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MessageBox.Show("Successfully export venue data to: " + Directory.GetCurrentDirectory(), "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            try
            {
                EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading player data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // Import receives the checkbox state as its only argument, so the "Overwrite
                // original game data" choice reaches it unchanged. The count is shown only after
                // Save also succeeds; if either call throws, the error box appears instead.
                int count = PlayerDescriptionManager.Instance.Import(checkBox1.Checked);
                // Writes back to the same players path that was loaded above.
                PlayerDescriptionManager.Instance.Save(Game.APPFOLDER + "\\data\\players.bdb");
                MessageBox.Show("Imported " + count + " players.", "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error importing player data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button6_Click(object sender, EventArgs e)
        {
            try
            {
                PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading venue data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                int count = PitchDescriptionManager.Instance.Import(checkBox1.Checked);
                // Venue data is saved to the pitches file under the working directory, the same
                // place it was loaded from.
                PitchDescriptionManager.Instance.Save(".\\data\\pitches.bdb");
                MessageBox.Show("Imported " + count + " venues.", "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error importing venue data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same steps as the player import for teams: equipment and players are loaded
        /// before the teams file, and the result is saved to the teams path under Game.APPFOLDER.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            try
            {
                EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading team data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                int count = TeamManager.Instance.Import(checkBox1.Checked);
                TeamManager.Instance.Save(Game.APPFOLDER + "\\data\\teams.bdb");
                MessageBox.Show("Imported " + count + " teams.", "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error importing team data: " + ex.Message, "Game Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
