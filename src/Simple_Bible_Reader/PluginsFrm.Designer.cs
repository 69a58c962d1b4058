namespace Simple_Bible_Reader
{
    partial class PluginsFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.CheckBox cbEnablePlugins;
        private System.Windows.Forms.DataGridView dgvPlugins;
        private System.Windows.Forms.ContextMenuStrip dgvContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deletePluginToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enablePluginToolStripMenuItem;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn pluginActive;
        private System.Windows.Forms.DataGridViewTextBoxColumn pluginCmd;
        private System.Windows.Forms.DataGridViewButtonColumn pluginBrowse;
        private System.Windows.Forms.LinkLabel linkLabel1;
    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PluginsFrm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cbEnablePlugins = new System.Windows.Forms.CheckBox();
            this.dgvPlugins = new System.Windows.Forms.DataGridView();
            this.pluginActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.pluginCmd = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pluginBrowse = new System.Windows.Forms.DataGridViewButtonColumn();
            this.dgvContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enablePluginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePluginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.button1 = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlugins)).BeginInit();
            this.dgvContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbEnablePlugins
            // 
            resources.ApplyResources(this.cbEnablePlugins, "cbEnablePlugins");
            this.cbEnablePlugins.Name = "cbEnablePlugins";
            this.cbEnablePlugins.UseVisualStyleBackColor = true;
            this.cbEnablePlugins.CheckedChanged += new System.EventHandler(this.cbEnablePlugins_CheckedChanged);
            // 
            // dgvPlugins
            // 
            this.dgvPlugins.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPlugins.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pluginActive,
            this.pluginCmd,
            this.pluginBrowse});
            this.dgvPlugins.ContextMenuStrip = this.dgvContextMenuStrip;
            resources.ApplyResources(this.dgvPlugins, "dgvPlugins");
            this.dgvPlugins.Name = "dgvPlugins";
            this.dgvPlugins.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvPlugins_CellContentClick);
            // 
            // pluginActive
            // 
            this.pluginActive.FalseValue = "false";
            resources.ApplyResources(this.pluginActive, "pluginActive");
            this.pluginActive.Name = "pluginActive";
            this.pluginActive.TrueValue = "true";
            // 
            // pluginCmd
            // 
            this.pluginCmd.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.pluginCmd, "pluginCmd");
            this.pluginCmd.Name = "pluginCmd";
            // 
            // pluginBrowse
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = "...";
            this.pluginBrowse.DefaultCellStyle = dataGridViewCellStyle1;
            this.pluginBrowse.FillWeight = 30F;
            resources.ApplyResources(this.pluginBrowse, "pluginBrowse");
            this.pluginBrowse.Name = "pluginBrowse";
            this.pluginBrowse.Text = "...";
            // 
            // dgvContextMenuStrip
            // 
            this.dgvContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enablePluginToolStripMenuItem,
            this.deletePluginToolStripMenuItem});
            this.dgvContextMenuStrip.Name = "dgvContextMenuStrip";
            resources.ApplyResources(this.dgvContextMenuStrip, "dgvContextMenuStrip");
            // 
            // enablePluginToolStripMenuItem
            // 
            this.enablePluginToolStripMenuItem.Name = "enablePluginToolStripMenuItem";
            resources.ApplyResources(this.enablePluginToolStripMenuItem, "enablePluginToolStripMenuItem");
            this.enablePluginToolStripMenuItem.Click += new System.EventHandler(this.enablePluginToolStripMenuItem_Click);
            // 
            // deletePluginToolStripMenuItem
            // 
            this.deletePluginToolStripMenuItem.Name = "deletePluginToolStripMenuItem";
            resources.ApplyResources(this.deletePluginToolStripMenuItem, "deletePluginToolStripMenuItem");
            this.deletePluginToolStripMenuItem.Click += new System.EventHandler(this.deletePluginToolStripMenuItem_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // PluginsFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.dgvPlugins);
            this.Controls.Add(this.cbEnablePlugins);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PluginsFrm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PluginsFrm_FormClosing);
            this.Load += new System.EventHandler(this.PluginsFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlugins)).EndInit();
            this.dgvContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
