using System;
using System.Windows.Forms;

namespace Simple_Bible_Reader
{
    /// <summary>
    /// The main window. There is one, reached through getInstance().
    /// </summary>
    public partial class SimpleBibleReader : Form
    {
        private static SimpleBibleReader instance;
        // Kept between openings, so the plugins dialog shows the rows the user left in it.
        private PluginsFrm pluginsFrm;

        private SimpleBibleReader()
        {
            InitializeComponent();
        }

        public static SimpleBibleReader getInstance()
        {
            if (instance == null)
                instance = new SimpleBibleReader();
            return instance;
        }

        private void pluginsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (pluginsFrm == null)
                pluginsFrm = new PluginsFrm();
            pluginsFrm.ShowDialog(this);
        }
    }
}
