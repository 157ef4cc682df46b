/*
 * Lists the local print queues in a details list view hosted in an MMC form view. Each row keeps
 * its queue's PRINTER_INFO_2 in the item's Tag. Selecting a row fills the view's actions pane with
 * actions that carry that structure in their own Tag. Convert collects details in
 * CollectInformationForm, passes them to m_OPD.ConvertQueue and lists the queues again. ListQueues
 * and the selection handler use m_FormView, so they only work once Initialize has stored it.
 */
using System;
using System.Windows.Forms;

using Microsoft.ManagementConsole;

namespace OPD_snapin
{
    /// <summary>
    /// Lists this machine's print queues and converts a queue to an OPD queue, or refreshes a
    /// queue that is on an OPD driver.
    /// </summary>
    public class ManageQueuesControl : System.Windows.Forms.UserControl, IFormViewControl
    {
        private OPD m_OPD = OPD.GetOPD(Environment.MachineName);
        private ManageQueuesFormView m_FormView;
        private ListView QueueListView = new ListView();

        public ManageQueuesControl()
        {
            this.Dock = DockStyle.Fill;

            QueueListView.Dock = DockStyle.Fill;
            QueueListView.View = System.Windows.Forms.View.Details;
            QueueListView.FullRowSelect = true;
            // With one row at most, the actions pane always describes a single queue.
            QueueListView.MultiSelect = false;
            // Keeps the row highlighted while focus moves to the console's actions pane.
            QueueListView.HideSelection = false;
            QueueListView.Columns.Add(OPD_snapin.Properties.Resources.QUEUE_NAME, 200);
            QueueListView.Columns.Add(OPD_snapin.Properties.Resources.DRIVER, 200);
            QueueListView.Columns.Add(OPD_snapin.Properties.Resources.PORT, 150);
            // The same handler runs for deselection as well as selection.
            QueueListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(QueueListView_ItemSelectionChanged);
            this.Controls.Add(QueueListView);

            // Listed each time the console shows the view, so queues made in the other view show up.
            this.ParentChanged += delegate { if (Parent != null) ListQueues(); };
        }

        void IFormViewControl.Initialize(FormView parentFormView)
        {
            // The cast requires the host view to be a ManageQueuesFormView.
            m_FormView = (ManageQueuesFormView)parentFormView;
            // Clearing the mode items leaves only the per-queue actions that the selection handler
            // adds.
            m_FormView.ModeActionsPaneItems.Clear();
        }

        private void ListQueues()
        {
            QueueListView.Items.Clear();
            // Clearing the list drops the selection, so the queue actions are cleared with it.
            m_FormView.ActionsPaneItems.Clear();

            // An empty server name means this machine, so the spooler lists its local queues.
            Win32.PRINTER_INFO_2[] Queues = Win32.GetPrintQueues(String.Empty);

            // The enumeration returns null on failure, which leaves the list empty without an
            // error.
            if (Queues != null)
            {
                foreach (Win32.PRINTER_INFO_2 q in Queues)
                {
                    ListViewItem Item = QueueListView.Items.Add(q.pPrinterName);
                    Item.SubItems.Add(q.pDriverName);
                    Item.SubItems.Add(q.pPortName);
                    // The Tag holds a boxed copy of the structure, which is read back when a row
                    // is selected.
                    Item.Tag = q;
                }
            }
        }

        private void QueueListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // When moving from one row to another, a deselect event comes before the select, so
            // the pane is cleared before new actions are added.
            m_FormView.ActionsPaneItems.Clear();

            if (e.IsSelected == true)
            {
                Win32.PRINTER_INFO_2 queue = (Win32.PRINTER_INFO_2)e.Item.Tag;

                Microsoft.ManagementConsole.Action Convert = new Microsoft.ManagementConsole.Action();
                Convert.DisplayName = OPD_snapin.Properties.Resources.CONVERT;
                Convert.Tag = queue;
                Convert.Triggered += this.ActionConvert_Clicked;
                m_FormView.ActionsPaneItems.Add(Convert);

                // Refresh is offered only when the driver name contains the OPD resource text,
                // compared case-sensitively.
                if (queue.pDriverName.Contains(OPD_snapin.Properties.Resources.OPD))
                {
                    Microsoft.ManagementConsole.Action Refresh = new Microsoft.ManagementConsole.Action();
                    Refresh.DisplayName = OPD_snapin.Properties.Resources.REFRESH_PRINTER_ACCESSORIES;
                    Refresh.Tag = queue;
                    Refresh.Triggered += this.ActionRefresh_Clicked;
                    m_FormView.ActionsPaneItems.Add(Refresh);
                }
            }
        }

        private void ActionConvert_Clicked(object sender, ActionEventArgs ev)
        {
            Win32.PRINTER_INFO_2 queue = (Win32.PRINTER_INFO_2)ev.Action.Tag;

            OPD.PrinterInfo printer = new OPD.PrinterInfo();
            printer.name = queue.pPrinterName;
            printer.location = queue.pLocation;
            // For a port that is not a Standard TCP/IP port this is an empty string.
            printer.ipv4_address = Win32.GetTcpIpPortAddress(queue.pPortName);

            CollectInformationForm cif = new CollectInformationForm(m_OPD, printer, true);

            // A cancelled dialog changes nothing and does not reload the list.
            if (cif.ShowDialog() == DialogResult.OK)
            {
                // Keeping the old queue renames it to the name given in the form.
                if (!m_OPD.ConvertQueue(queue.pPrinterName, cif.Driver, queue.pPortName, cif.Share, cif.ShareName))
                {
                    MessageBox.Show(OPD_snapin.Properties.Resources.ERROR);
                }
                // The list is reloaded even after an error, so it shows whatever state the queues
                // are in now.
                ListQueues();
            }
        }

        private void ActionRefresh_Clicked(object sender, ActionEventArgs ev)
        {
            // A refresh does not reload the list; only the error box reports failure.
            if (!m_OPD.RefreshOPDQueue(((Win32.PRINTER_INFO_2)ev.Action.Tag).pPrinterName))
            {
                MessageBox.Show(OPD_snapin.Properties.Resources.ERROR);
            }
        }
    }
}
