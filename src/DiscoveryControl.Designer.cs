namespace OPD_snapin
{
    partial class DiscoveryControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.FindButton = new System.Windows.Forms.Button();
            this.SearchPattern = new System.Windows.Forms.TextBox();
            this.FindPrintersLabel = new System.Windows.Forms.Label();
            this.HideQueues = new System.Windows.Forms.CheckBox();
            this.PrintersFoundLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.SettingsButton = new System.Windows.Forms.Button();
            this.DiscoveryListView = new OPD_snapin.ListViewDoubleBuffer();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FindButton
            // 
            this.FindButton.Location = new System.Drawing.Point(256, 6);
            this.FindButton.Name = "FindButton";
            this.FindButton.Size = new System.Drawing.Size(71, 23);
            this.FindButton.TabIndex = 1;
            this.FindButton.Text = ">>";
            this.FindButton.UseVisualStyleBackColor = true;
            this.FindButton.Click += new System.EventHandler(this.FindButton_Click);
            // 
            // SearchPattern
            // 
            this.SearchPattern.Location = new System.Drawing.Point(87, 6);
            this.SearchPattern.Name = "SearchPattern";
            this.SearchPattern.Size = new System.Drawing.Size(163, 20);
            this.SearchPattern.TabIndex = 2;
            this.SearchPattern.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchPattern_KeyDown);
            // 
            // FindPrintersLabel
            // 
            this.FindPrintersLabel.AutoSize = true;
            this.FindPrintersLabel.Location = new System.Drawing.Point(16, 9);
            this.FindPrintersLabel.Name = "FindPrintersLabel";
            this.FindPrintersLabel.Size = new System.Drawing.Size(65, 13);
            this.FindPrintersLabel.TabIndex = 3;
            this.FindPrintersLabel.Text = "Find Printers";
            // 
            // HideQueues
            // 
            this.HideQueues.AutoSize = true;
            this.HideQueues.Location = new System.Drawing.Point(417, 12);
            this.HideQueues.Name = "HideQueues";
            this.HideQueues.Size = new System.Drawing.Size(15, 14);
            this.HideQueues.TabIndex = 6;
            this.HideQueues.UseVisualStyleBackColor = true;
            this.HideQueues.CheckedChanged += new System.EventHandler(this.HideQueues_CheckedChanged);
            // 
            // PrintersFoundLabel
            // 
            this.PrintersFoundLabel.Name = "PrintersFoundLabel";
            this.PrintersFoundLabel.Size = new System.Drawing.Size(87, 17);
            this.PrintersFoundLabel.Text = "Printers Found:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PrintersFoundLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 193);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(641, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // SettingsButton
            // 
            this.SettingsButton.Location = new System.Drawing.Point(333, 6);
            this.SettingsButton.Name = "SettingsButton";
            this.SettingsButton.Size = new System.Drawing.Size(71, 23);
            this.SettingsButton.TabIndex = 7;
            this.SettingsButton.Text = "Settings";
            this.SettingsButton.UseVisualStyleBackColor = true;
            this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
            // 
            // DiscoveryListView
            // 
            this.DiscoveryListView.FullRowSelect = true;
            this.DiscoveryListView.GridLines = true;
            this.DiscoveryListView.LabelEdit = true;
            this.DiscoveryListView.Location = new System.Drawing.Point(19, 32);
            this.DiscoveryListView.MultiSelect = false;
            this.DiscoveryListView.Name = "DiscoveryListView";
            this.DiscoveryListView.Size = new System.Drawing.Size(250, 144);
            this.DiscoveryListView.TabIndex = 0;
            this.DiscoveryListView.UseCompatibleStateImageBehavior = false;
            this.DiscoveryListView.View = System.Windows.Forms.View.Details;
            this.DiscoveryListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.DiscoveryListView_ColumnClick);
            this.DiscoveryListView.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.DiscoveryListView_ItemMouseHover);
            this.DiscoveryListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.DiscoveryListView_ItemSelectionChanged);
            this.DiscoveryListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DiscoveryListView_MouseClick);
            this.DiscoveryListView.MouseHover += new System.EventHandler(this.DiscoveryListView_MouseHover);
            this.DiscoveryListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DiscoveryListView_MouseMove);
            // 
            // DiscoveryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.SettingsButton);
            this.Controls.Add(this.HideQueues);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.SearchPattern);
            this.Controls.Add(this.FindPrintersLabel);
            this.Controls.Add(this.DiscoveryListView);
            this.Controls.Add(this.FindButton);
            this.Name = "DiscoveryControl";
            this.Size = new System.Drawing.Size(641, 215);
            this.Load += new System.EventHandler(this.DiscoveryControl_Load);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DiscoveryControl_MouseMove);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListViewDoubleBuffer        DiscoveryListView;
        private System.Windows.Forms.Button FindButton;
        private System.Windows.Forms.TextBox SearchPattern;
        private System.Windows.Forms.Label FindPrintersLabel;
        private System.Windows.Forms.CheckBox HideQueues;
        private System.Windows.Forms.ToolStripStatusLabel PrintersFoundLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button SettingsButton;
    }
}
