/*
 * Loads the equipment, player and venue lists into their shared manager singletons, then fills the
 * Players and Venues tabs with one list entry per item. Selecting an entry puts its description
 * object into that tab's property grid, and every grid edit is passed back to the manager under
 * the selected entry's name. Remove deletes the selected entry from the manager and rebuilds the
 * list. Save writes the manager's whole list back to the path it was loaded from and reports
 * either the count or the error in a message box.
 */
using System;
using System.Windows.Forms;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Edits the player and venue data: pick an entry in a list, change its fields in the grid,
    /// remove entries, and save the file back.
    /// </summary>
    public partial class Editor : Form
    {
        /// <summary>
        /// The player path is built under the game's application folder, while the venue path is
        /// relative to the working directory. Each path is used both to load and to save its data.
        /// </summary>
        private static string PLAYERS = Game.APPFOLDER + "\\data\\players.bdb";
        private static string PITCHES = ".\\data\\pitches.bdb";

        public Editor()
        {
            // The designer-created controls must exist before the Fill methods below write into
            // them.
            InitializeComponent();

            // The two loads sit in separate try blocks, so a failure in one still lets the other
            // load. After an error the lists are filled with whatever the managers hold.
            try
            {
                // Every player description is made with default equipment from this list.
                EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
                PlayerDescriptionManager.Instance.Load(PLAYERS);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading player data: " + ex.Message, "Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            try
            {
                PitchDescriptionManager.Instance.Load(PITCHES);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading venue data: " + ex.Message, "Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            FillPlayers();
            FillPitches();
        }

        private void FillPlayers()
        {
            listBox1.Items.Clear();
            for (int i = 0; i < PlayerDescriptionManager.Instance.List.Count; i++)
            {
                // The selection handler casts each item to string and uses it as the key into
                // List, so GetPlayer must return that key.
                listBox1.Items.Add(PlayerDescriptionManager.Instance.GetPlayer(i));
            }
            // Rebuilding the list leaves nothing selected, so the grid is emptied to match.
            propertyGrid1.SelectedObject = null;
        }

        private void FillPitches()
        {
            listBox2.Items.Clear();
            for (int i = 0; i < PitchDescriptionManager.Instance.List.Count; i++)
            {
                // Venues are selected by index through GetPitch, so this list's order must stay
                // the same as the manager's order.
                listBox2.Items.Add(PitchDescriptionManager.Instance.GetName(i));
            }
            propertyGrid2.SelectedObject = null;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and the grid is cleared in that case
            // instead of looking up a null key.
            propertyGrid1.SelectedObject = listBox1.SelectedIndex < 0 ? null : PlayerDescriptionManager.Instance.List[(string)listBox1.SelectedItem];
        }

        private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            propertyGrid2.SelectedObject = listBox2.SelectedIndex < 0 ? null : PitchDescriptionManager.Instance.GetPitch(listBox2.SelectedIndex);
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // The grid edits the selected object in place; the handler then hands that object back
            // to the manager with its list name.
            PlayerDescriptionManager.Instance.UpdatePlayer((string)listBox1.SelectedItem, (PlayerDescription)propertyGrid1.SelectedObject);
        }

        private void propertyGrid2_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            PitchDescriptionManager.Instance.UpdatePitch((string)listBox2.SelectedItem, (PitchDescription)propertyGrid2.SelectedObject);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // With no selection SelectedItem is null, so nothing is removed.
            if (listBox1.SelectedIndex < 0)
                return;

            PlayerDescriptionManager.Instance.RemovePlayer((string)listBox1.SelectedItem);
            // The list is rebuilt so the removed entry disappears and the grid no longer shows it.
            FillPlayers();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                PlayerDescriptionManager.Instance.Save(PLAYERS);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving player data: " + ex.Message, "Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here skips the success message after a failed save.
                return;
            }

            // The count is taken from the manager after any removals, so it matches what was just
            // written.
            MessageBox.Show("Saved " + PlayerDescriptionManager.Instance.List.Count + " players.", "Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            if (listBox2.SelectedIndex < 0)
                return;

            PitchDescriptionManager.Instance.RemovePitch((string)listBox2.SelectedItem);
            FillPitches();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            try
            {
                PitchDescriptionManager.Instance.Save(PITCHES);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving venue data: " + ex.Message, "Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MessageBox.Show("Saved " + PitchDescriptionManager.Instance.List.Count + " venues.", "Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void button5_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
