/*
 * Shows and edits the discovery settings of one OPD object in a dialog built in code. The
 * constructor copies the OPD's current SNMP community, timeout and three protocol switches into
 * the controls, laid out in rows at fixed pixel offsets. OKButton_Click writes all five values
 * back and closes the dialog with OK. Cancel closes it through its DialogResult and writes
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OPD_snapin.Properties
{
    /// <summary>
    /// The discovery settings of an OPD: SNMP community, timeout and the protocols to use. They
    /// are saved only when OK is pressed.
    /// </summary>
    public class DiscoverySettingsForm : Form
    {
        /// <summary>
        /// The settings are written to this object only in OKButton_Click.
        /// </summary>
        private OPD m_OPD;
        private TextBox Community = new TextBox();
        /// <summary>
        /// Its Minimum keeps the NumericUpDown default of 0, so the timeout can range from 0 to
        /// Int32.MaxValue.
        /// </summary>
        private NumericUpDown Timeout = new NumericUpDown();
        private CheckBox UseLDAP = new CheckBox();
        private CheckBox UseMSRPRN = new CheckBox();
        private CheckBox UseSNMP = new CheckBox();
        private Button OKButton = new Button();
        private Button CancelDialogButton = new Button();

        public DiscoverySettingsForm(OPD opd)
        {
            m_OPD = opd;

            this.Text = Resources.FIND_PRINTERS;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(340, 180);

            // Rows sit 30 px apart (12, 42, 72), and the protocol check boxes under row 72 are 24
            // px apart.
            AddLabel(Resources.COMMUNITY, 12);
            Community.SetBounds(150, 12, 175, 20);
            Community.Text = m_OPD.SNMPCommunity;

            AddLabel(Resources.TIMEOUT, 42);
            Timeout.SetBounds(150, 42, 100, 20);
            // Maximum is set before Value; with the default maximum of 100, a stored timeout above
            // 100 would throw when assigned. It also keeps the later Int32 cast in range.
            Timeout.Maximum = Int32.MaxValue;
            Timeout.Value = m_OPD.DiscoveryTimeout;

            AddLabel(Resources.PROTOCOLS, 72);
            AddSwitch(UseLDAP, OPD.DiscoveryProtocols.LDAP, m_OPD.UseLDAP, 72);
            AddSwitch(UseMSRPRN, OPD.DiscoveryProtocols.MSRPRN, m_OPD.UseMSRPRN, 96);
            AddSwitch(UseSNMP, OPD.DiscoveryProtocols.SNMP, m_OPD.UseSNMP, 120);

            OKButton.Text = Resources.OK;
            OKButton.SetBounds(150, 148, 80, 23);
            OKButton.Click += new EventHandler(OKButton_Click);
            CancelDialogButton.Text = Resources.CANCEL;
            CancelDialogButton.SetBounds(245, 148, 80, 23);
            // Closing through DialogResult skips OKButton_Click, so nothing is saved on Cancel.
            CancelDialogButton.DialogResult = DialogResult.Cancel;

            this.Controls.AddRange(new Control[] { Community, Timeout, OKButton, CancelDialogButton });
            // Enter clicks OK, and the form's CancelButton lets Esc close it like Cancel.
            this.AcceptButton = OKButton;
            this.CancelButton = CancelDialogButton;
        }

        private void AddLabel(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            // The 3 px offset lines the label text up with the 20 px high control in the same row.
            label.SetBounds(12, top + 3, 135, 20);
            this.Controls.Add(label);
        }

        private void AddSwitch(CheckBox box, OPD.DiscoveryProtocols protocol, bool on, int top)
        {
            // The check box caption is the enum member's name, such as LDAP.
            box.Text = protocol.ToString();
            box.Checked = on;
            box.SetBounds(150, top, 150, 20);
            this.Controls.Add(box);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            m_OPD.SNMPCommunity = Community.Text;
            // Value is a decimal whose range is 0 to Int32.MaxValue, so this cast can't overflow.
            m_OPD.DiscoveryTimeout = (Int32)Timeout.Value;
            m_OPD.UseLDAP = UseLDAP.Checked;
            m_OPD.UseMSRPRN = UseMSRPRN.Checked;
            m_OPD.UseSNMP = UseSNMP.Checked;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
