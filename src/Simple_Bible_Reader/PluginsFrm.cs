using System;
using System.Windows.Forms;

namespace Simple_Bible_Reader
{
    /// <summary>
    /// Plugin dialog to add Plugins to Simple Bible
    /// Reader
    /// </summary>
    /// <exclude/>
    public partial class PluginsFrm : Form
    {
        private OpenFileDialog ofd;

        public PluginsFrm()
        {
            InitializeComponent();
        }

        private void cbEnablePlugins_CheckedChanged(object sender, EventArgs e)
        {
            GlobalMemory.getInstance().EnablePlugins = cbEnablePlugins.Checked;
            this.dgvPlugins.Enabled = cbEnablePlugins.Checked;
            SimpleBibleReader.getInstance().pluginsToolStripMenuItem.Checked = cbEnablePlugins.Checked;
        }

        private void PluginsFrm_Load(object sender, EventArgs e)
        {
            // Setting Checked runs the CheckedChanged handler only when the value changes, so the
            // grid follows the box here too.
            cbEnablePlugins.Checked = GlobalMemory.getInstance().EnablePlugins;
            this.dgvPlugins.Enabled = cbEnablePlugins.Checked;
            if (ofd == null)
            {
                this.ofd = new OpenFileDialog();
                ofd.Filter = "Regex Plugin|*.rxp|All files|*.*";
                // On the first opening the grid shows the stored list, which closing rebuilds.
                foreach (string Plugin in GlobalMemory.getInstance().PluginsList)
                    this.dgvPlugins.Rows.Add(true, Plugin);
            }
        }
        private void deletePluginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The new-row placeholder cannot be removed, so it is excluded.
            if (this.dgvPlugins.CurrentRow != null && !this.dgvPlugins.CurrentRow.IsNewRow)
                this.dgvPlugins.Rows.Remove(this.dgvPlugins.CurrentRow);
        }

        private void enablePluginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Ticks the current row's active cell; the new-row placeholder is excluded as in delete.
            if (this.dgvPlugins.CurrentRow != null && !this.dgvPlugins.CurrentRow.IsNewRow)
                this.dgvPlugins.CurrentRow.Cells[0].Value = true;
        }

        private void dgvPlugins_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Index 2 is the browse column; this relies on the column order active, path, browse,
            // and Cells[1] below is the path.
            if (e.ColumnIndex == 2) // Browse
            {
                if (this.ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    dgvPlugins.CurrentRow.Cells[1].Value = this.ofd.FileName;
                }
            }
        }

        private void PluginsFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The list is rebuilt from ticked rows only, so unticked entries are not kept after
            // closing.
            GlobalMemory.getInstance().PluginsList.Clear();
            for (int i = 0; i < this.dgvPlugins.Rows.Count; i++)
            {
                // A ticked cell holds the column's TrueValue "true", or the bool true (as Mono's
                // grid stores it), so both match; rows never ticked hold null and are skipped.
                if (string.Equals(Convert.ToString(this.dgvPlugins.Rows[i].Cells[0].Value), "true", StringComparison.OrdinalIgnoreCase))
                    GlobalMemory.getInstance().PluginsList.Add((string)this.dgvPlugins.Rows[i].Cells[1].Value);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            MessageBox.Show(Localization.MainPage_PluginHelpText, "Plugin Help", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://downloads.example/reader-plugins/");
        }

    }
}
