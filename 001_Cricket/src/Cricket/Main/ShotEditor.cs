/*
 * Loads the shot table from SHOTS into the shared ShotDescriptionManager and lists the shot names
 * in listBox1. Selecting a name copies that shot's fields into the text boxes and combo box. The
 * Update button builds a fresh ShotDescription from those fields and stores it through the
 * manager. The manager's contents are the only state the buttons share, and it reaches the file
 * only when Save is pressed.
 */
using System;
using System.Windows.Forms;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Edits the batting shots: pick a shot in the list, change its fields, then Update stores
    /// them under the name typed (adding a shot for a new name), Remove drops the selected shot and
    /// Save writes the file back.
    /// </summary>
    public partial class ShotEditor : Form
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's working directory.
        /// </summary>
        private static string SHOTS = ".\\data\\shots.bdb";

        public ShotEditor()
        {
            InitializeComponent();

            // The combo is filled before any shot is shown, so a selected index can be cast back
            // to TopEdgeType. The order follows Enum.GetNames.
            comboBox1.Items.AddRange(Enum.GetNames(typeof(ShotDescription.TopEdgeType)));

            try
            {
                ShotDescriptionManager.Instance.Load(SHOTS);
            }
            catch (Exception ex)
            {
                // A failed load is only reported, and FillShots still lists whatever the manager
                // holds.
                MessageBox.Show("Error loading shot data: " + ex.Message, "Shot Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            FillShots();
        }

        private void FillShots()
        {
            // Clearing raises SelectedIndexChanged with index -1, which the handler's guard
            // ignores.
            listBox1.Items.Clear();
            foreach (string name in ShotDescriptionManager.Instance.ShotList.Keys)
            {
                listBox1.Items.Add(name);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
                return;

            string name = (string)listBox1.SelectedItem;
            ShotDescription sd = ShotDescriptionManager.Instance.ShotList[name];

            textBox1.Text = name;
            textBox2.Text = sd.MinHeight.ToString();
            textBox3.Text = sd.MaxHeight.ToString();
            textBox4.Text = sd.MinX.ToString();
            textBox5.Text = sd.Direction.X.ToString();
            textBox6.Text = sd.Direction.Y.ToString();
            textBox7.Text = sd.Direction.Z.ToString();
            textBox8.Text = sd.Width.ToString();
            textBox9.Text = sd.Bias.ToString();
            // This assumes the enum's values are 0, 1, 2 and so on, in name order, so that each
            // value equals its combo index.
            comboBox1.SelectedIndex = (int)sd.CanTopEdge;
            textBox10.Text = sd.Width2.ToString();
            textBox11.Text = sd.UIName;
            textBox12.Text = sd.Power.ToString();
            textBox13.Text = sd.minAngle.ToString();
            textBox14.Text = sd.maxAngle.ToString();
            textBox15.Text = sd.difficulty.ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            ShotDescription sd = new ShotDescription();
            // Every field is parsed before anything is stored, so one bad entry leaves the manager
            // unchanged. float.Parse follows the current culture's number format.
            try
            {
                sd.MinHeight = float.Parse(textBox2.Text);
                sd.MaxHeight = float.Parse(textBox3.Text);
                sd.MinX = float.Parse(textBox4.Text);
                sd.Direction.X = float.Parse(textBox5.Text);
                sd.Direction.Y = float.Parse(textBox6.Text);
                sd.Direction.Z = float.Parse(textBox7.Text);
                sd.Width = float.Parse(textBox8.Text);
                sd.Bias = float.Parse(textBox9.Text);
                // An empty selection (-1) falls back to the enum's first name.
                sd.CanTopEdge = (ShotDescription.TopEdgeType)Math.Max(0, comboBox1.SelectedIndex);
                sd.Width2 = float.Parse(textBox10.Text);
                sd.UIName = textBox11.Text;
                sd.Power = float.Parse(textBox12.Text);
                sd.minAngle = float.Parse(textBox13.Text);
                sd.maxAngle = float.Parse(textBox14.Text);
                sd.difficulty = float.Parse(textBox15.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in shot fields: " + ex.Message, "Shot Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string name = textBox1.Text;
            ShotDescriptionManager.Instance.UpdateShot(name, sd);
            FillShots();
            // Reselecting the name refreshes the fields from the stored shot.
            listBox1.SelectedItem = name;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
                return;

            ShotDescriptionManager.Instance.RemoveShot((string)listBox1.SelectedItem);
            // After refilling, nothing is selected, but the text boxes still show the removed
            // shot.
            FillShots();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                ShotDescriptionManager.Instance.Save(SHOTS);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving shot data: " + ex.Message, "Shot Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here skips the success message.
                return;
            }

            MessageBox.Show("Saved " + ShotDescriptionManager.Instance.ShotList.Count + " shots.", "Shot Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
