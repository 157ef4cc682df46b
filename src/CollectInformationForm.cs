/*
 * Collects the settings for a new print queue, or for converting an existing one, for a single
 * printer. The public constructor fills the read-only printer fields and lists the installed
 * drivers that match the OPD's bitness. It preselects a driver whose name contains the printer's
 * PDL string, and it takes one snapshot of the server's existing queues. Every edit to the queue
 * name, share name, driver or share checkbox reruns CheckEntries, which turns labels red, shows
 * warning icons and enables the OK button only when all checks pass. The read-only properties
 * expose the entered values straight from the controls, and ConversionMode relabels the share
 * section as keeping the old queue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using OPD_snapin.Properties;

namespace OPD_snapin
{
    /// <summary>
    /// Dialog whose validation state lives entirely in the controls: CheckEntries reads their
    /// current text and checked state and writes label colours, icon visibility and
    /// OKButton.Enabled.
    /// </summary>
    public class CollectInformationForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListViewItem.ListViewSubItem SelectedSubItem;
        private System.Drawing.Rectangle TextboxBounds;
        private string m_Port = string.Empty;
        /// <summary>
        /// Backing field for ConversionMode. CheckEntries reads it directly, and so does
        /// ShareExclaim_Click.
        /// </summary>
        private bool m_ConversionMode = false;
        /// <summary>
        /// Supplies the server name, the bitness, the PDL lookup and the PDL string. It must be set
        /// before SetPrinterList runs, because that method dereferences it.
        /// </summary>
        private OPD m_OPD;
        /// <summary>
        /// Backing field for MultipleSelect. Nothing in this class reads it except the property
        /// getter.
        /// </summary>
        private bool m_MultipleSelect;
        #region windows Components
        /// <summary>
        /// Snapshot of the server's queues, taken once in the constructor. QueueExists and
        /// ShareExists search only this array, so a queue created after the form opens is not seen.
        /// </summary>
        private Win32.PRINTER_INFO_2[] m_QueueList;
        /// <summary>
        /// Holds the warning icon at index 0, which the constructor gives to all three exclamation
        /// picture boxes.
        /// </summary>
        private System.Windows.Forms.ImageList m_IconList = new System.Windows.Forms.ImageList();
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label QueueNameLabel;
        private System.Windows.Forms.TextBox QueueName;
        private System.Windows.Forms.Label DriverLabel;
        private System.Windows.Forms.ComboBox DriverName;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Label IPAddressLabel;
        private System.Windows.Forms.TextBox IPAddress;
        private System.Windows.Forms.TextBox Model;
        private System.Windows.Forms.Label ModelLabel;
        private System.Windows.Forms.TextBox Location;
        private System.Windows.Forms.Label LocationLabel;
        private System.Windows.Forms.Label ShareKeepQueueLabel;
        private System.Windows.Forms.Label PublishQueueLabel;
        private System.Windows.Forms.CheckBox Share_Keep;
        private System.Windows.Forms.CheckBox PublishQueue;
        private System.Windows.Forms.TextBox Share_Keep_Name;
        private System.Windows.Forms.GroupBox QueueGroup;
        private System.Windows.Forms.GroupBox ShareGroup;
        private System.Windows.Forms.Label WhiteBoxTitle;
        private System.Windows.Forms.GroupBox ButtonGroup;
        private System.Windows.Forms.GroupBox TitleGroup;
        private System.Windows.Forms.GroupBox InfoGroup;
        private System.Windows.Forms.Label PrinterNameLabel;
        private System.Windows.Forms.TextBox PrinterName;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.PictureBox DriverExclaim;
        private System.Windows.Forms.PictureBox QueueExclaim;
        private System.Windows.Forms.PictureBox ShareExclaim;
        #endregion
        #region Constructors
        /// <summary>
        /// Unlike the public constructor, this one loads no queue list and sets no OPD, so
        /// QueueExists and ShareExists always return false.
        /// </summary>
        private CollectInformationForm()
        {
            InitializeComponent();
            QueueNameLabel.Text = OPD_snapin.Properties.Resources.QUEUE_NAME;
            IPAddressLabel.Text = OPD_snapin.Properties.Resources.IP_ADDRESS;
            LocationLabel.Text = OPD_snapin.Properties.Resources.LOCATION;
            ModelLabel.Text = OPD_snapin.Properties.Resources.MODEL;
            DriverLabel.Text = OPD_snapin.Properties.Resources.DRIVER;
            ShareKeepQueueLabel.Text = OPD_snapin.Properties.Resources.SHARE_QUEUE;
            PublishQueueLabel.Text = OPD_snapin.Properties.Resources.PUBLISH_QUEUE;
            ShareGroup.Text = OPD_snapin.Properties.Resources.SHARE_AND_PUBLISH_QUEUE;
            InfoGroup.Text = OPD_snapin.Properties.Resources.PRINTER_INFORMATION;
            QueueGroup.Text = OPD_snapin.Properties.Resources.QUEUE_NAME_AND_DRIVER;
            OKButton.Text = OPD_snapin.Properties.Resources.CREATE;
            CancelButton.Text = OPD_snapin.Properties.Resources.CANCEL;
            WhiteBoxTitle.Text = OPD_snapin.Properties.Resources.CREATION_FORM_CAPTION;
        }

        /// <summary>
        /// Order matters here. InitializeComponent must create the controls before their texts are
        /// set. m_OPD must be stored before GetPrintQueues and SetPrinterList use it.
        /// ConversionMode is assigned before SetPrinterList so that the final CheckEntries call
        /// validates against the right mode; its setter also overwrites several of the texts set
        /// just above.
        /// </summary>
        public CollectInformationForm(OPD opd, OPD.PrinterInfo printer, bool conversion_mode)
        {
            InitializeComponent();
            QueueNameLabel.Text = OPD_snapin.Properties.Resources.QUEUE_NAME;
            IPAddressLabel.Text = OPD_snapin.Properties.Resources.IP_ADDRESS;
            LocationLabel.Text = OPD_snapin.Properties.Resources.LOCATION;
            ModelLabel.Text = OPD_snapin.Properties.Resources.MODEL;
            DriverLabel.Text = OPD_snapin.Properties.Resources.DRIVER;
            ShareKeepQueueLabel.Text = OPD_snapin.Properties.Resources.SHARE_QUEUE;
            PublishQueueLabel.Text = OPD_snapin.Properties.Resources.PUBLISH_QUEUE;
            ShareGroup.Text = OPD_snapin.Properties.Resources.SHARE_AND_PUBLISH_QUEUE;
            InfoGroup.Text = OPD_snapin.Properties.Resources.PRINTER_INFORMATION;
            QueueGroup.Text = OPD_snapin.Properties.Resources.QUEUE_NAME_AND_DRIVER;
            OKButton.Text = OPD_snapin.Properties.Resources.CREATE;
            CancelButton.Text = OPD_snapin.Properties.Resources.CANCEL;
            WhiteBoxTitle.Text = OPD_snapin.Properties.Resources.CREATION_FORM_CAPTION;
            // Magenta is the colour the image list treats as transparent in the icon.
            Color transparent = Color.Magenta;
            // The designer already assigned EXCLAIM to the picture boxes. Re-adding it through the
            // image list and reassigning index 0 gives them the version with magenta made
            // transparent.
            m_IconList.Images.Add(OPD_snapin.Properties.Resources.EXCLAIM, transparent);
            ShareExclaim.Image = m_IconList.Images[0];
            QueueExclaim.Image = m_IconList.Images[0];
            DriverExclaim.Image = m_IconList.Images[0];
            this.AcceptButton = OKButton;
            m_OPD = opd;
            // If this returns null, QueueExists and ShareExists return false for every name.
            m_QueueList = Win32.GetPrintQueues(m_OPD.Server);
            ConversionMode = conversion_mode;
            SetPrinterList(printer);
        }
        #endregion

        /// <summary>
        /// With an empty printer name nothing is filled in. CheckEntries still runs, and because
        /// QueueName is empty the OK button starts disabled.
        /// </summary>
        private void SetPrinterList(OPD.PrinterInfo printer)
        {
            if (printer.name != string.Empty)
            {
                PrinterName.Text = printer.name;
                QueueName.Text = printer.name;
                IPAddress.Text = printer.ipv4_address;
                Model.Text = printer.model;
                Location.Text = printer.location;

                // get supported PDL's for the device
                bool Is64 = m_OPD.Is64Bit;
                int supported_pdls = m_OPD.GetSupportedPDLs((int)printer.model_id);
                // Only the low 8 bits of the returned value are kept. For example, 0x0304 becomes
                // PDL 0x04.
                OPD.PDLs pdl = (OPD.PDLs)(supported_pdls & 0xff); // if more than one, just pick one
                // get the installed OPD's
                Win32.DRIVER_INFO_3[] installed_opds = OPD.GetInstalledOPDs(string.Empty);
                // When no drivers are returned, the combo box stays empty, DriverName.Text stays
                // empty and CheckEntries marks the driver label red.
                if (installed_opds != null)
                {
                    foreach (Win32.DRIVER_INFO_3 driver in installed_opds)
                    {
                        // A driver is listed only if its environment string contains the resource
                        // text for the form's bitness. On 32-bit, either of two resource strings
                        // is accepted.
                        if (Is64)
                        {
                            if (driver.pEnvironment.Contains(OPD_snapin.Properties.Resources.BIT_64))
                            {
                                DriverName.Items.Add(driver.pName);
                            }
                        }
                        else
                        {
                            if (driver.pEnvironment.Contains(OPD_snapin.Properties.Resources.BIT_32) || driver.pEnvironment.Contains(OPD_snapin.Properties.Resources.BIT_86))
                            {
                                DriverName.Items.Add(driver.pName);
                            }
                        }
                    }
                }
                {
                    string s = m_OPD.GetPDLString(pdl);
                    // An empty PDL string skips preselection, so the user must choose a driver.
                    if (s != string.Empty)
                    {
                        // The loop does not stop at the first match, so the last matching driver
                        // in list order ends up selected. Each assignment to SelectedItem raises
                        // SelectedIndexChanged, which reruns CheckEntries.
                        foreach (string drv in DriverName.Items)
                        {
                            if (drv.Contains(s))
                            {
                                DriverName.SelectedItem = drv;
                            }
                        }
                    }
                }
            }
            CheckEntries();
        }

        /// <summary>
        /// The setter changes only texts and visibility and does not call CheckEntries. A change
        /// made after construction is not revalidated until the next edit.
        /// </summary>
        public bool ConversionMode
        {
            get
            {
                return m_ConversionMode;
            }
            set
            {
                m_ConversionMode = value;
                if (m_ConversionMode)
                {
                    ShareGroup.Text = OPD_snapin.Properties.Resources.MANAGE_OLD_QUEUE;
                    ShareKeepQueueLabel.Text = OPD_snapin.Properties.Resources.KEEP_OLD_QUEUE;
                    PublishQueueLabel.Visible = false;
                    PublishQueue.Visible = false;
                    OKButton.Text = OPD_snapin.Properties.Resources.CONVERT;
                    WhiteBoxTitle.Text = OPD_snapin.Properties.Resources.CONVERSION_FORM_CAPTION;
                    // Only the label changes; the IPAddress box keeps the ipv4_address text set by
                    // SetPrinterList.
                    IPAddressLabel.Text = OPD_snapin.Properties.Resources.PORT;
                }
                else
                {
                    ShareGroup.Text = OPD_snapin.Properties.Resources.SHARE_AND_PUBLISH_QUEUE;
                    ShareKeepQueueLabel.Text = OPD_snapin.Properties.Resources.SHARE_QUEUE;
                    PublishQueueLabel.Visible = true;
                    PublishQueue.Visible = true;
                    OKButton.Text = OPD_snapin.Properties.Resources.CREATE;
                    WhiteBoxTitle.Text = OPD_snapin.Properties.Resources.CREATION_FORM_CAPTION;
                    IPAddressLabel.Text = OPD_snapin.Properties.Resources.IP_ADDRESS;
                }
            }
        }

        /// <summary>
        /// Sets the result to OK and closes. Callers read the properties below to get the entered
        /// values.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Checking the box copies the queue name into the share name box. In conversion mode that
        /// copy makes the two names equal, so CheckEntries fails until the user edits one of them.
        /// Setting the text also raises TextChanged, so CheckEntries runs once there and again at
        /// the end of this handler.
        /// </summary>
        private void Share_Keep_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.Share_Keep.Checked)
            {
                this.Share_Keep_Name.Visible = true;
                this.Share_Keep_Name.Text = this.QueueName.Text;
                PublishQueueLabel.Enabled = true;
                PublishQueue.Enabled = true;
            }
            else
            {
                this.Share_Keep_Name.Visible = false;
                this.Share_Keep_Name.Text = string.Empty;
                PublishQueueLabel.Enabled = false;
                PublishQueue.Enabled = false;
                // Publishing is cleared and disabled whenever sharing is off, so Publish can be
                // true only while Share is true.
                PublishQueue.Checked = false;
            }
            CheckEntries();
        }

        /// <summary>
        /// Uses an exact, case-sensitive string comparison against printer names. A null name or a
        /// null snapshot returns false.
        /// </summary>
        private bool QueueExists(string name)
        {
            if (name != null && m_QueueList != null)
                foreach (Win32.PRINTER_INFO_2 p in m_QueueList)
                    if (p.pPrinterName == name)
                        return true;
            return false;
        }
        /// <summary>
        /// Same search as QueueExists, but it matches share names instead of printer names.
        /// </summary>
        private bool ShareExists(string name)
        {
            if (name != null && m_QueueList != null)
                foreach (Win32.PRINTER_INFO_2 p in m_QueueList)
                    if (p.pShareName == name)
                        return true;
            return false;
        }
        
        /// <summary>
        /// Starts from enable = true, and each failing check clears it. The OK button is enabled
        /// only if every check passes. The individual checks do not stop early, so every label's
        /// colour is refreshed on each call.
        /// </summary>
        private void CheckEntries()
        {
            bool enable = true;

            // Outside conversion mode, a name already on the server fails. For example, typing an
            // existing queue name turns the label red. In conversion mode only an empty name
            // fails.
            if (QueueName.Text == string.Empty || (QueueExists(QueueName.Text) && (!ConversionMode)))
            {
                QueueNameLabel.ForeColor = Color.Red;
                QueueExclaim.Visible = true;
                enable = false;
            }
            else
            {
                QueueExclaim.Visible = false;
                QueueNameLabel.ForeColor = Color.Black;
            }

            // The share name is checked only while sharing is on. Otherwise the icon is hidden and
            // the label reset.
            if (Share_Keep.Checked)
            {
                // An empty share name or one already in the snapshot fails.
                if (ShareExists(Share_Keep_Name.Text) || Share_Keep_Name.Text == string.Empty)
                {
                    ShareExclaim.Visible = true;
                    ShareKeepQueueLabel.ForeColor = Color.Red;
                    enable = false;
                }
                else
                {
                    ShareExclaim.Visible = false;
                    ShareKeepQueueLabel.ForeColor = Color.Black;
                }
            }
            else
            {
                ShareExclaim.Visible = false;
                ShareKeepQueueLabel.ForeColor = Color.Black;
            }
            
            // With a DropDownList combo, Text is empty until an item is chosen. This check colours
            // the label only; DriverExclaim stays hidden.
            if (DriverName.Text == string.Empty)
            {
                DriverLabel.ForeColor = Color.Red;
                enable = false;
            }
            else
            {
                DriverLabel.ForeColor = Color.Black;
            }
            // In conversion mode the kept old queue's name must differ from the new queue's name.
            // With Share_Keep unchecked its text is empty, so this only trips when the queue name
            // is empty too. The labels' colours are left as the checks above set them.
            if (m_ConversionMode && Share_Keep_Name.Text == QueueName.Text)
            {
                ShareExclaim.Visible = true;
                ShareKeepQueueLabel.ForeColor = Color.Red;
                QueueNameLabel.ForeColor = Color.Red;
                enable = false;
            }
            if (enable)
            {
                OKButton.Enabled = true;
            }
            else
            {
                OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// Replaces the OPD reference only. The queue snapshot and the driver list built in the
        /// constructor are not reloaded.
        /// </summary>
        public OPD Opd
        {
            set { m_OPD = value; }
        }
        
        /// <summary>
        /// These properties read the controls directly, so they return whatever the form shows at
        /// the moment of the call.
        /// </summary>
        public string Queue 
        {
            get
            {
                return QueueName.Text;
            }
        }

        public string Printer
        {
            get
            {
                return PrinterName.Text;
            }
        }

        /// <summary>
        /// Returns the text of the selected driver, or an empty string if none is selected.
        /// </summary>
        public string Driver
        {
            get
            {
                return DriverName.Text;
            }
        }

        public bool Share
        {
            get
            {
                return this.Share_Keep.Checked;
            }
        }

        /// <summary>
        /// Empty while Share is unchecked, because the checkbox handler clears the text.
        /// </summary>
        public string ShareName
        {
            get
            {
                return this.Share_Keep_Name.Text;
            }
        }

        public bool Publish
        {
            get
            {
                return this.PublishQueue.Checked;
            }
        }

        /// <summary>
        /// Hides the share controls but leaves Share_Keep checked if it was. Share and ShareName
        /// still report its state, and CheckEntries still validates it. Turning the mode off shows
        /// the name box again only if the box is checked.
        /// </summary>
        public bool MultipleSelect
        {
            get
            {
                return m_MultipleSelect;
            }
            set
            {
                m_MultipleSelect = value;
                if (m_MultipleSelect)
                {
                    Share_Keep.Visible = false;
                    Share_Keep_Name.Visible = false;

                }
                else
                {
                    Share_Keep.Visible = true;
                    Share_Keep_Name.Visible = Share_Keep.Checked;
                }
            }
        }

        /// <summary>
        /// Handlers on this line and the two that follow revalidate the whole form after each
        /// change to a validated control.
        /// </summary>
        private void QueueName_TextChanged(object sender, EventArgs e)
        {
            CheckEntries();
        }

        private void Share_Keep_Name_TextChanged(object sender, EventArgs e)
        {
            CheckEntries();
        }

        private void DriverName_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckEntries();
        }

        private void DriverName_DropDown(object sender, EventArgs e)
        {
            if (DriverName.BackColor == Color.Red)
            {
                DriverName.BackColor = Color.White;
                DriverName.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// When the list closes with nothing chosen, the combo text is marked red.
        /// </summary>
        private void DriverName_DropDownClosed(object sender, EventArgs e)
        {
            if (DriverName.Text == string.Empty)
            {
                DriverName.ForeColor = Color.Red;
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void DriverExclaim_Click(object sender, EventArgs e)
        {
            MessageBox.Show(OPD_snapin.Properties.Resources.DRIVER_ERROR_INVALID, OPD_snapin.Properties.Resources.PDL_CONFLICT, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void QueueExclaim_Click(object sender, EventArgs e)
        {
            MessageBox.Show(OPD_snapin.Properties.Resources.QUEUE_NAME_ERROR_EXISTS, OPD_snapin.Properties.Resources.QUEUE_NAME_PROBLEM, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// In conversion mode the share icon can come from the identical-name check in CheckEntries
        /// or from the share-name checks. Comparing the two names picks which message to show.
        /// </summary>
        private void ShareExclaim_Click(object sender, EventArgs e)
        {
            if (m_ConversionMode)
            { // if conversion we could be sharing the new queue
                if (this.QueueName.Text == this.Share_Keep_Name.Text)
                {
                    MessageBox.Show(OPD_snapin.Properties.Resources.QUEUE_NAME_ERROR_IDENTICAL, OPD_snapin.Properties.Resources.QUEUE_NAME_PROBLEM, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(OPD_snapin.Properties.Resources.QUEUE_NAME_ERROR_EXISTS, OPD_snapin.Properties.Resources.QUEUE_NAME_PROBLEM, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show(OPD_snapin.Properties.Resources.SHARE_NAME_ERROR_EXISTS, OPD_snapin.Properties.Resources.SHARE_NAME_PROBLEM, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #region Windows Generated Code
        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout, creates the controls and wires every event handler. The label and
        /// button texts set here are placeholders that the constructors replace with resource
        /// strings. Because the handlers are wired here, TextChanged and SelectedIndexChanged
        /// already fire during the constructors' initial filling.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectInformationForm));
            this.QueueNameLabel = new System.Windows.Forms.Label();
            this.QueueName = new System.Windows.Forms.TextBox();
            this.DriverLabel = new System.Windows.Forms.Label();
            this.DriverName = new System.Windows.Forms.ComboBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.IPAddressLabel = new System.Windows.Forms.Label();
            this.IPAddress = new System.Windows.Forms.TextBox();
            this.Model = new System.Windows.Forms.TextBox();
            this.ModelLabel = new System.Windows.Forms.Label();
            this.Location = new System.Windows.Forms.TextBox();
            this.LocationLabel = new System.Windows.Forms.Label();
            this.ShareKeepQueueLabel = new System.Windows.Forms.Label();
            this.PublishQueueLabel = new System.Windows.Forms.Label();
            this.Share_Keep = new System.Windows.Forms.CheckBox();
            this.PublishQueue = new System.Windows.Forms.CheckBox();
            this.Share_Keep_Name = new System.Windows.Forms.TextBox();
            this.QueueGroup = new System.Windows.Forms.GroupBox();
            this.QueueExclaim = new System.Windows.Forms.PictureBox();
            this.DriverExclaim = new System.Windows.Forms.PictureBox();
            this.ShareGroup = new System.Windows.Forms.GroupBox();
            this.ShareExclaim = new System.Windows.Forms.PictureBox();
            this.WhiteBoxTitle = new System.Windows.Forms.Label();
            this.ButtonGroup = new System.Windows.Forms.GroupBox();
            this.CancelButton = new System.Windows.Forms.Button();
            this.TitleGroup = new System.Windows.Forms.GroupBox();
            this.InfoGroup = new System.Windows.Forms.GroupBox();
            this.PrinterNameLabel = new System.Windows.Forms.Label();
            this.PrinterName = new System.Windows.Forms.TextBox();
            this.QueueGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.QueueExclaim)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DriverExclaim)).BeginInit();
            this.ShareGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ShareExclaim)).BeginInit();
            this.ButtonGroup.SuspendLayout();
            this.TitleGroup.SuspendLayout();
            this.InfoGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // QueueNameLabel
            // 
            this.QueueNameLabel.AutoSize = true;
            this.QueueNameLabel.Location = new System.Drawing.Point(25, 28);
            this.QueueNameLabel.Name = "QueueNameLabel";
            this.QueueNameLabel.Size = new System.Drawing.Size(70, 13);
            this.QueueNameLabel.TabIndex = 0;
            this.QueueNameLabel.Text = "Queue Name";
            // 
            // QueueName
            // 
            this.QueueName.Location = new System.Drawing.Point(114, 25);
            this.QueueName.Name = "QueueName";
            this.QueueName.Size = new System.Drawing.Size(361, 20);
            this.QueueName.TabIndex = 1;
            this.QueueName.TextChanged += new System.EventHandler(this.QueueName_TextChanged);
            // 
            // DriverLabel
            // 
            this.DriverLabel.AutoSize = true;
            this.DriverLabel.Location = new System.Drawing.Point(26, 54);
            this.DriverLabel.Name = "DriverLabel";
            this.DriverLabel.Size = new System.Drawing.Size(35, 13);
            this.DriverLabel.TabIndex = 2;
            this.DriverLabel.Text = "Driver";
            // 
            // DriverName
            // 
            this.DriverName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DriverName.FormattingEnabled = true;
            this.DriverName.Location = new System.Drawing.Point(115, 51);
            this.DriverName.Name = "DriverName";
            this.DriverName.Size = new System.Drawing.Size(361, 21);
            this.DriverName.TabIndex = 3;
            this.DriverName.DropDown += new System.EventHandler(this.DriverName_DropDown);
            this.DriverName.SelectedIndexChanged += new System.EventHandler(this.DriverName_SelectedIndexChanged);
            this.DriverName.DropDownClosed += new System.EventHandler(this.DriverName_DropDownClosed);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(342, 23);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(92, 23);
            this.OKButton.TabIndex = 8;
            this.OKButton.Text = ">>";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // IPAddressLabel
            // 
            this.IPAddressLabel.AutoSize = true;
            this.IPAddressLabel.Location = new System.Drawing.Point(29, 79);
            this.IPAddressLabel.Name = "IPAddressLabel";
            this.IPAddressLabel.Size = new System.Drawing.Size(58, 13);
            this.IPAddressLabel.TabIndex = 9;
            this.IPAddressLabel.Text = "IP Address";
            // 
            // IPAddress
            // 
            this.IPAddress.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IPAddress.Enabled = false;
            this.IPAddress.Location = new System.Drawing.Point(118, 79);
            this.IPAddress.Name = "IPAddress";
            this.IPAddress.Size = new System.Drawing.Size(361, 13);
            this.IPAddress.TabIndex = 10;
            // 
            // Model
            // 
            this.Model.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Model.Enabled = false;
            this.Model.Location = new System.Drawing.Point(118, 53);
            this.Model.Name = "Model";
            this.Model.Size = new System.Drawing.Size(361, 13);
            this.Model.TabIndex = 12;
            // 
            // ModelLabel
            // 
            this.ModelLabel.AutoSize = true;
            this.ModelLabel.Location = new System.Drawing.Point(29, 53);
            this.ModelLabel.Name = "ModelLabel";
            this.ModelLabel.Size = new System.Drawing.Size(36, 13);
            this.ModelLabel.TabIndex = 11;
            this.ModelLabel.Text = "Model";
            // 
            // Location
            // 
            this.Location.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Location.Enabled = false;
            this.Location.Location = new System.Drawing.Point(118, 105);
            this.Location.Name = "Location";
            this.Location.Size = new System.Drawing.Size(361, 13);
            this.Location.TabIndex = 14;
            // 
            // LocationLabel
            // 
            this.LocationLabel.AutoSize = true;
            this.LocationLabel.Location = new System.Drawing.Point(29, 105);
            this.LocationLabel.Name = "LocationLabel";
            this.LocationLabel.Size = new System.Drawing.Size(48, 13);
            this.LocationLabel.TabIndex = 13;
            this.LocationLabel.Text = "Location";
            // 
            // ShareKeepQueueLabel
            // 
            this.ShareKeepQueueLabel.AutoSize = true;
            this.ShareKeepQueueLabel.Location = new System.Drawing.Point(28, 29);
            this.ShareKeepQueueLabel.Name = "ShareKeepQueueLabel";
            this.ShareKeepQueueLabel.Size = new System.Drawing.Size(70, 13);
            this.ShareKeepQueueLabel.TabIndex = 15;
            this.ShareKeepQueueLabel.Text = "Share Queue";
            // 
            // PublishQueueLabel
            // 
            this.PublishQueueLabel.AutoSize = true;
            this.PublishQueueLabel.Enabled = false;
            this.PublishQueueLabel.Location = new System.Drawing.Point(28, 53);
            this.PublishQueueLabel.Name = "PublishQueueLabel";
            this.PublishQueueLabel.Size = new System.Drawing.Size(76, 13);
            this.PublishQueueLabel.TabIndex = 16;
            this.PublishQueueLabel.Text = "Publish Queue";
            // 
            // Share_Keep
            // 
            this.Share_Keep.AutoSize = true;
            this.Share_Keep.Location = new System.Drawing.Point(115, 28);
            this.Share_Keep.Name = "Share_Keep";
            this.Share_Keep.Size = new System.Drawing.Size(15, 14);
            this.Share_Keep.TabIndex = 17;
            this.Share_Keep.UseVisualStyleBackColor = true;
            this.Share_Keep.CheckedChanged += new System.EventHandler(this.Share_Keep_CheckedChanged);
            // 
            // PublishQueue
            // 
            this.PublishQueue.AutoSize = true;
            this.PublishQueue.Enabled = false;
            this.PublishQueue.Location = new System.Drawing.Point(115, 52);
            this.PublishQueue.Name = "PublishQueue";
            this.PublishQueue.Size = new System.Drawing.Size(15, 14);
            this.PublishQueue.TabIndex = 18;
            this.PublishQueue.UseVisualStyleBackColor = true;
            // 
            // Share_Keep_Name
            // 
            this.Share_Keep_Name.Location = new System.Drawing.Point(150, 26);
            this.Share_Keep_Name.Name = "Share_Keep_Name";
            this.Share_Keep_Name.Size = new System.Drawing.Size(326, 20);
            this.Share_Keep_Name.TabIndex = 19;
            this.Share_Keep_Name.Visible = false;
            this.Share_Keep_Name.TextChanged += new System.EventHandler(this.Share_Keep_Name_TextChanged);
            // 
            // QueueGroup
            // 
            this.QueueGroup.Controls.Add(this.QueueExclaim);
            this.QueueGroup.Controls.Add(this.DriverExclaim);
            this.QueueGroup.Controls.Add(this.DriverName);
            this.QueueGroup.Controls.Add(this.DriverLabel);
            this.QueueGroup.Controls.Add(this.QueueName);
            this.QueueGroup.Controls.Add(this.QueueNameLabel);
            this.QueueGroup.Location = new System.Drawing.Point(12, 217);
            this.QueueGroup.Name = "QueueGroup";
            this.QueueGroup.Size = new System.Drawing.Size(519, 88);
            this.QueueGroup.TabIndex = 20;
            this.QueueGroup.TabStop = false;
            this.QueueGroup.Text = "Queue Name and Driver";
            // 
            // QueueExclaim
            // 
            this.QueueExclaim.Image = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.QueueExclaim.InitialImage = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.QueueExclaim.Location = new System.Drawing.Point(482, 23);
            this.QueueExclaim.Name = "QueueExclaim";
            this.QueueExclaim.Size = new System.Drawing.Size(31, 22);
            this.QueueExclaim.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.QueueExclaim.TabIndex = 5;
            this.QueueExclaim.TabStop = false;
            this.QueueExclaim.Visible = false;
            this.QueueExclaim.Click += new System.EventHandler(this.QueueExclaim_Click);
            // 
            // DriverExclaim
            // 
            this.DriverExclaim.Image = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.DriverExclaim.InitialImage = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.DriverExclaim.Location = new System.Drawing.Point(482, 51);
            this.DriverExclaim.Name = "DriverExclaim";
            this.DriverExclaim.Size = new System.Drawing.Size(31, 22);
            this.DriverExclaim.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.DriverExclaim.TabIndex = 4;
            this.DriverExclaim.TabStop = false;
            this.DriverExclaim.Visible = false;
            this.DriverExclaim.Click += new System.EventHandler(this.DriverExclaim_Click);
            // 
            // ShareGroup
            // 
            this.ShareGroup.Controls.Add(this.ShareExclaim);
            this.ShareGroup.Controls.Add(this.Share_Keep_Name);
            this.ShareGroup.Controls.Add(this.PublishQueue);
            this.ShareGroup.Controls.Add(this.Share_Keep);
            this.ShareGroup.Controls.Add(this.PublishQueueLabel);
            this.ShareGroup.Controls.Add(this.ShareKeepQueueLabel);
            this.ShareGroup.Location = new System.Drawing.Point(12, 319);
            this.ShareGroup.Name = "ShareGroup";
            this.ShareGroup.Size = new System.Drawing.Size(519, 81);
            this.ShareGroup.TabIndex = 21;
            this.ShareGroup.TabStop = false;
            this.ShareGroup.Text = "Share and Publish Queue";
            // 
            // ShareExclaim
            // 
            this.ShareExclaim.Image = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.ShareExclaim.InitialImage = global::OPD_snapin.Properties.Resources.EXCLAIM;
            this.ShareExclaim.Location = new System.Drawing.Point(482, 24);
            this.ShareExclaim.Name = "ShareExclaim";
            this.ShareExclaim.Size = new System.Drawing.Size(31, 22);
            this.ShareExclaim.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ShareExclaim.TabIndex = 6;
            this.ShareExclaim.TabStop = false;
            this.ShareExclaim.Visible = false;
            this.ShareExclaim.Click += new System.EventHandler(this.ShareExclaim_Click);
            // 
            // WhiteBoxTitle
            // 
            this.WhiteBoxTitle.AutoSize = true;
            this.WhiteBoxTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WhiteBoxTitle.Location = new System.Drawing.Point(27, 35);
            this.WhiteBoxTitle.Name = "WhiteBoxTitle";
            this.WhiteBoxTitle.Size = new System.Drawing.Size(256, 13);
            this.WhiteBoxTitle.TabIndex = 0;
            this.WhiteBoxTitle.Text = "Create a print queue for the selected printer";
            // 
            // ButtonGroup
            // 
            this.ButtonGroup.BackColor = System.Drawing.SystemColors.Control;
            this.ButtonGroup.Controls.Add(this.CancelButton);
            this.ButtonGroup.Controls.Add(this.OKButton);
            this.ButtonGroup.Location = new System.Drawing.Point(-1, 412);
            this.ButtonGroup.Name = "ButtonGroup";
            this.ButtonGroup.Size = new System.Drawing.Size(552, 64);
            this.ButtonGroup.TabIndex = 23;
            this.ButtonGroup.TabStop = false;
            // 
            // CancelButton
            // 
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(440, 23);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(92, 23);
            this.CancelButton.TabIndex = 9;
            this.CancelButton.Text = ">>";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // TitleGroup
            // 
            this.TitleGroup.BackColor = System.Drawing.Color.White;
            this.TitleGroup.Controls.Add(this.WhiteBoxTitle);
            this.TitleGroup.Location = new System.Drawing.Point(-15, -17);
            this.TitleGroup.Name = "TitleGroup";
            this.TitleGroup.Size = new System.Drawing.Size(596, 67);
            this.TitleGroup.TabIndex = 24;
            this.TitleGroup.TabStop = false;
            this.TitleGroup.Text = "groupBox4";
            // 
            // InfoGroup
            // 
            this.InfoGroup.Controls.Add(this.PrinterNameLabel);
            this.InfoGroup.Controls.Add(this.PrinterName);
            this.InfoGroup.Controls.Add(this.Location);
            this.InfoGroup.Controls.Add(this.IPAddressLabel);
            this.InfoGroup.Controls.Add(this.LocationLabel);
            this.InfoGroup.Controls.Add(this.IPAddress);
            this.InfoGroup.Controls.Add(this.Model);
            this.InfoGroup.Controls.Add(this.ModelLabel);
            this.InfoGroup.Location = new System.Drawing.Point(12, 63);
            this.InfoGroup.Name = "InfoGroup";
            this.InfoGroup.Size = new System.Drawing.Size(519, 139);
            this.InfoGroup.TabIndex = 25;
            this.InfoGroup.TabStop = false;
            this.InfoGroup.Text = "Printer Information";
            // 
            // PrinterNameLabel
            // 
            this.PrinterNameLabel.AutoSize = true;
            this.PrinterNameLabel.Location = new System.Drawing.Point(29, 27);
            this.PrinterNameLabel.Name = "PrinterNameLabel";
            this.PrinterNameLabel.Size = new System.Drawing.Size(68, 13);
            this.PrinterNameLabel.TabIndex = 15;
            this.PrinterNameLabel.Text = "Printer Name";
            // 
            // PrinterName
            // 
            this.PrinterName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PrinterName.Enabled = false;
            this.PrinterName.Location = new System.Drawing.Point(118, 27);
            this.PrinterName.Name = "PrinterName";
            this.PrinterName.Size = new System.Drawing.Size(361, 13);
            this.PrinterName.TabIndex = 16;
            // 
            // CollectInformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(545, 470);
            this.Controls.Add(this.InfoGroup);
            this.Controls.Add(this.TitleGroup);
            this.Controls.Add(this.ButtonGroup);
            this.Controls.Add(this.ShareGroup);
            this.Controls.Add(this.QueueGroup);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CollectInformationForm";
            this.Text = "Create Queue";
            this.QueueGroup.ResumeLayout(false);
            this.QueueGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.QueueExclaim)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DriverExclaim)).EndInit();
            this.ShareGroup.ResumeLayout(false);
            this.ShareGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ShareExclaim)).EndInit();
            this.ButtonGroup.ResumeLayout(false);
            this.TitleGroup.ResumeLayout(false);
            this.TitleGroup.PerformLayout();
            this.InfoGroup.ResumeLayout(false);
            this.InfoGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
