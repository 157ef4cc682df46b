/*
 * Runs printer discovery through an OPD connection and fills a details list view with the printers
 * found, marking those that already have local print queues pointing at their address. SetServer
 * must run before any search, since it fetches the OPD object and subscribes to its PrinterFound
 * and DiscoveryComplete events. PrinterFound arrives off the UI thread and is marshalled through
 * Invoke to AddDiscoveredPrinterToListView, which calls FindAttachedQueues for each new row. Each
 * row's Tag holds its PrinterInfo, and m_PrintersWithQueues keeps rows that have queues so the
 * hide option can remove them and later put them back. Right-click menus and the MMC actions pane
 * offer the same create, delete and properties commands; create and delete run modal dialogs and
 * then rescan queues for the selected row.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.ManagementConsole;

namespace OPD_snapin
{
    /// <summary>
    /// This class will display the discovered printers and allow to configure
    /// them for Windows printing using OpenPrintingDirect
    /// </summary>
    public partial class DiscoveryControl: System.Windows.Forms.UserControl, IFormViewControl
    {
        /// <summary>
        /// Has the same signature as AddDiscoveredPrinterToListView, so FoundPrinter can hand that
        /// method to Control.Invoke.
        /// </summary>
        private delegate void UpdateListViewHandler(OPD.PrinterInfo Printer);
        
        /// <summary>
        /// Server name given to SetServer.
        /// </summary>
        private string m_Server;
        /// <summary>
        /// Null until SetServer runs, so StartDiscovery, the settings dialog and the queue dialogs
        /// all rely on SetServer being called first.
        /// </summary>
        private OPD m_OPD;
        /// <summary>
        /// Set in IFormViewControl.Initialize; the selection handler writes the actions pane
        /// through it, so selection changes need Initialize to have run.
        /// </summary>
        private DiscoveryFormView m_FormView;
        /// <summary>
        /// A single menu is reused; its items are rebuilt on every right click.
        /// </summary>
        private ContextMenu m_ContextMenu = new ContextMenu();
        /// <summary>
        /// Rows whose printer has at least one attached queue, kept even while removed from the
        /// list, so unchecking HideQueues can add them back; cleared at the start of each
        /// discovery.
        /// </summary>
        private ArrayList m_PrintersWithQueues = new ArrayList();
        
        /// <summary>
        /// Shown on hover and deactivated by mouse moves over the control or the list.
        /// </summary>
        private ToolTip m_ToolTip = new ToolTip();
        

        /// <summary>
        /// Builds the four columns, the sorter and the icon list; sizing is deferred because Parent
        /// is not yet set while the constructor runs.
        /// </summary>
        public DiscoveryControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Resizing needs the host's client size, which only exists once a parent is attached.
            this.ParentChanged += new EventHandler(DiscoveryControl_ParentChanged);
            this.Dock = DockStyle.Fill;

            DiscoveryListView.View = System.Windows.Forms.View.Details;

            ColumnHeader Column;

            // Column order must match the order AddDiscoveredPrinterToListView fills a row: name
            // as item text, then location, address and model as subitems; ColumnClick passes these
            // positions to the sorter.
            Column = new ColumnHeader();
            Column.Text = OPD_snapin.Properties.Resources.NAME;

            Column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            DiscoveryListView.Columns.Add(Column);

            Column = new ColumnHeader();
            Column.Text = OPD_snapin.Properties.Resources.LOCATION;

            Column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            DiscoveryListView.Columns.Add(Column);

            Column = new ColumnHeader();
            Column.Text = OPD_snapin.Properties.Resources.IP_ADDRESS;

            Column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            DiscoveryListView.Columns.Add(Column);


            Column = new ColumnHeader();
            Column.Text = OPD_snapin.Properties.Resources.MODEL;

            Column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            DiscoveryListView.Columns.Add(Column);


            // ColumnClick casts this sorter back, so it must stay a ListviewSorter.
            DiscoveryListView.ListViewItemSorter = new ListviewSorter();

            // Icons are picked by position through ImageIndex in AddDiscoveredPrinterToListView,
            // so the add order matters: 0 directory, 1 network, 2 queue, 3 the icon used for
            // addresses containing a colon.
            ImageList ilist = new ImageList();
            
            ilist.Images.Add(OPD.PrinterType.AD.ToString(), OPD_snapin.Properties.Resources.AD_ICON);
            ilist.Images.Add(OPD.PrinterType.AD.ToString(), OPD_snapin.Properties.Resources.NETWORK_ICON);
            ilist.Images.Add(OPD.PrinterType.AD.ToString(), OPD_snapin.Properties.Resources.QUEUE_ICON);
            ilist.Images.Add(OPD.PrinterType.AD.ToString(), OPD_snapin.Properties.Resources.NETWORK_V6);

            DiscoveryListView.SmallImageList = ilist;

            HideQueues.Text     = OPD_snapin.Properties.Resources.HIDE_PRINTERS_WITH_QUEUES;
            FindPrintersLabel.Text = OPD_snapin.Properties.Resources.FIND_PRINTERS;
        }

        /// <summary>
        /// When the UserControl becomes visible we can set it to be fully resizable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiscoveryControl_ParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is removed from its parent, which leaves
            // Parent null.
            if (Parent != null)
            {
                ResizeControl();

                // Keeps the control filling the host as the host is resized.
                Parent.ClientSizeChanged += new EventHandler(Parent_ClientSizeChanged);
            }
        }


        /// <summary>
        /// Setup the connection to OpenPrintingDirect for Windows
        /// </summary>
        /// <param name="server">Server where OPD is running as service</param>
        public void SetServer(string server)
        {
            m_Server = server;
            // Events are subscribed on the object returned for this server, so discovery results
            // and completion come back to this control.
            m_OPD = OPD.GetOPD(m_Server);
            m_OPD.PrinterFound += new OPD.PrinterFoundHandler(FoundPrinter);
            m_OPD.DiscoveryComplete += new OPD.DiscoveryCompletedHandler(DiscoveryComplete);
        }


        /// <summary>
        /// If the form gets resized we should resize our control as well
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Parent_ClientSizeChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                ResizeControl();
            }
        }

        /// <summary>
        /// Resize the control when the client window is being changed
        /// </summary>
        private void ResizeControl()
        {
            // Fills the parent, then stretches the list across the full width and down to the
            // status strip. Example with the designer sizes: client 641 by 215, list Top 32, strip
            // height 22, so the list gets height 215 - 32 - 22 = 161.
            Size = Parent.ClientSize;

            DiscoveryListView.Left = 0;
            DiscoveryListView.Width = this.Width;
            DiscoveryListView.Height = Height - DiscoveryListView.Top - statusStrip1.Height;

        }

        #region IFormViewControl Members

        /// <summary>
        /// The check for not being done in the designer since we can not 
        /// control the order of execution during instantation. The parent needs to 
        /// be set before we can access it.
        /// </summary>
        /// <param name="parentFormView"></param>
        void 
        IFormViewControl.Initialize(FormView parentFormView)
        {
            // The cast requires the host to be a DiscoveryFormView; any other FormView throws
            // InvalidCastException here.
            m_FormView = (DiscoveryFormView)parentFormView;

            // We want to start with a clean state
            m_FormView.ModeActionsPaneItems.Clear();
        }
        #endregion

        /// <summary>
        /// Start the discovery process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FindButton_Click(object sender, EventArgs e)
        {
            StartDiscovery();
        }

        /// <summary>
        /// Start the discovery process
        /// </summary>
        private void StartDiscovery()
        {
            // Rows and the queue list from a previous search are dropped so results from two runs
            // never mix.
            DiscoveryListView.Items.Clear();
            m_PrintersWithQueues.Clear();

            // Search input stays disabled until the DiscoveryComplete event re-enables it, which
            // prevents starting a second search while one is running.
            SearchPattern.Enabled = false;
            FindButton.Enabled = false;

            // Passes the pattern as typed together with this control's window handle.
            m_OPD.BeginPrinterDiscovery(SearchPattern.Text, this.Handle);

            SearchPattern.Focus();
        }

        
        /// <summary>
        /// Add a new printer to the list view
        /// </summary>
        /// <param name="printer"></param>
        private void
        AddDiscoveredPrinterToListView(OPD.PrinterInfo printer)
        {
            // Item text fills the first column; the subitems below follow the column order set in
            // the constructor.
            ListViewItem Item = DiscoveryListView.Items.Add(printer.name);

            Item.SubItems.Add(printer.location);
            Item.SubItems.Add(printer.ipv4_address);
            Item.SubItems.Add(printer.model);

            // Network printers whose address contains a colon get icon 3, others icon 1; directory
            // printers get 0 and queues 2. A type not listed leaves ImageIndex at its default of
            // -1, so the row shows no icon.
            switch (printer.type)
            {
                case OPD.PrinterType.AD:
                    Item.ImageIndex = 0;
                    break;

                case OPD.PrinterType.Network:
                    if (printer.ipv4_address.Contains(":"))
                    {
                        Item.ImageIndex = 3;
                    }
                    else
                    {
                        Item.ImageIndex = 1;
                    }
                    break;

                case OPD.PrinterType.Queue:
                    Item.ImageIndex = 2;
                    break;
            }

            // Every handler in this control casts Tag back to PrinterInfo, so each row must carry
            // its printer here.
            Item.Tag = printer;

            // May remove the row again straight away when HideQueues is checked and the printer
            // has queues.
            FindAttachedQueues(Item);

            // Counts rows currently in the list, so printers hidden by HideQueues are not
            // included.
            PrintersFoundLabel.Text = OPD_snapin.Properties.Resources.PRINTERS_FOUND + ": " + DiscoveryListView.Items.Count.ToString();            
        }

        /// <summary>
        /// Event handler for discovery process. Needed to handle the fact that
        /// this event is called from a different thread
        /// </summary>
        /// <param name="e"></param>
        private void 
        FoundPrinter(OPD.PrinterFoundEventArgs e)
        {
            // Invoke runs the update on the list's UI thread and blocks the discovery thread until
            // the row has been added.
            DiscoveryListView.Invoke(
                new UpdateListViewHandler(AddDiscoveredPrinterToListView),
                new object[] { e.Printer }
            );

        }

        /// <summary>
        /// An printer can have multiple queues attached. Look up the local
        /// queues that print to the address of the printer
        /// </summary>
        /// <param name="item"></param>
        private void 
        FindAttachedQueues(ListViewItem item)
        {
            // Rescans the local queues for one row; called for each new row and again after a
            // queue is created or deleted, so it must be repeatable.
            OPD.PrinterInfo Printer = (OPD.PrinterInfo)item.Tag;

            // A null result means no queues were returned, and the loop below is skipped.
            Win32.PRINTER_INFO_2[] Queues = Win32.GetPrintQueues(String.Empty);

            // Cleared first so that calling this again after a create or delete does not duplicate
            // queues, nor keep or repeat the item among the printers with queues.
            Printer.attached_queues.Clear();
            m_PrintersWithQueues.Remove(item);

            if (Queues != null)
            {
                foreach (Win32.PRINTER_INFO_2 q in Queues)
                {
                    // A queue belongs to the printer when its port's TCP/IP address equals the
                    // printer's address as an exact string match.
                    string IpAddress = Win32.GetTcpIpPortAddress(q.pPortName);

                    if (IpAddress == Printer.ipv4_address )
                    {
                        Printer.attached_queues.Add(q);
                    }
                }
            }

            // Resetting the font to regular lets a row lose its bold style once its last queue has
            // been deleted.
            if (Printer.attached_queues.Count == 0)
            {
                item.Font = new Font(item.Font, FontStyle.Regular);
            }
            else
            {
                m_PrintersWithQueues.Add(item);
                // A hidden row stays in m_PrintersWithQueues so it can be restored when the box is
                // unchecked.
                if (HideQueues.Checked)
                {
                    DiscoveryListView.Items.Remove(item);
                }

                item.Font = new Font(item.Font, FontStyle.Bold);
            }


            // Widths are refitted after every row so each column follows its longest content so
            // far.
            foreach (ColumnHeader x in DiscoveryListView.Columns)
            {
                x.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// Event handler for the end of the discovery process
        /// </summary>
        private void 
        DiscoveryComplete()
        {
            // Re-enables the inputs that StartDiscovery disabled.
            SearchPattern.Enabled = true;
            FindButton.Enabled = true;
        }
        
        /// <summary>
        /// Right click builds a menu for the row under the cursor; clicks on empty space do
        /// nothing.
        /// </summary>
        private void DiscoveryListView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ListViewItem Item = DiscoveryListView.GetItemAt(e.X, e.Y);

                if (Item == null)
                {
                    return;
                }

                OPD.PrinterInfo printer = (OPD.PrinterInfo)Item.Tag;

                // The clicked row becomes the only selection, because DeleteQueue and CreateQueue
                // rescan SelectedItems[0] after their dialogs close.
                DiscoveryListView.SelectedItems.Clear();

                DiscoveryListView.SelectedIndices.Add(Item.Index);

                m_ContextMenu.MenuItems.Clear();

                // The create entry carries the printer in its Tag, which ContextCreate_Clicked
                // reads first.
                m_ContextMenu.MenuItems.Add(OPD_snapin.Properties.Resources.CREATE_QUEUE, new EventHandler(ContextCreate_Clicked)).Tag = Item.Tag;

                if (printer.attached_queues.Count > 0)
                {
                    m_ContextMenu.MenuItems.Add(new MenuItem("-"));

                    MenuItem Properties     = new MenuItem(OPD_snapin.Properties.Resources.PRINTER_PROPERTIES);
                    MenuItem Preferences    = new MenuItem(OPD_snapin.Properties.Resources.DOCUMENT_PROPERTIES);
                    MenuItem Delete         = new MenuItem(OPD_snapin.Properties.Resources.DELETE_QUEUE);

                    // With two or more queues, each of the three entries becomes a submenu with
                    // one child per queue name, each child tagged with its queue; with exactly one
                    // queue the entries themselves are clickable and tagged with that queue.
                    if (printer.attached_queues.Count > 1)
                    {
                        MenuItem item;

                        foreach (Win32.PRINTER_INFO_2 Queue in printer.attached_queues)
                        {
                            item = Properties.MenuItems.Add(Queue.pPrinterName, new EventHandler(ContextProperties_Clicked));
                            item.Tag = Queue;

                            item = Preferences.MenuItems.Add(Queue.pPrinterName, new EventHandler(ContextPreferences_Clicked));
                            item.Tag = Queue;

                            item = Delete.MenuItems.Add(Queue.pPrinterName, new EventHandler(ContextDelete_Clicked));
                            item.Tag = Queue;
                        }
                    }
                    else
                    {
                        Properties.Click    += new EventHandler(ContextProperties_Clicked);
                        Properties.Tag = printer.attached_queues[0];
                        Preferences.Click   += new EventHandler(ContextPreferences_Clicked);
                        Preferences.Tag     = printer.attached_queues[0];
                        Delete.Click        += new EventHandler(ContextDelete_Clicked);
                        Delete.Tag = printer.attached_queues[0];
                    }

                    m_ContextMenu.MenuItems.Add(Properties);
                    m_ContextMenu.MenuItems.Add(Preferences);
                    m_ContextMenu.MenuItems.Add(Delete);
                }

                // The click point is relative to the list, so the menu is shown relative to the
                // list.
                m_ContextMenu.Show(this.DiscoveryListView, new System.Drawing.Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Tag holds the PRINTER_INFO_2 set when the menu was built; any failure opening the dialog
        /// is swallowed.
        /// </summary>
        private void ContextProperties_Clicked(object sender, EventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;

                Win32.OpenPrinterProperties(((Win32.PRINTER_INFO_2)item.Tag).pPrinterName);
            }
            catch { }
        }

        /// <summary>
        /// Same as the menu version, but the queue comes from the Tag set on the action in the
        /// selection handler.
        /// </summary>
        private void ActionProperties_Clicked(object sender, ActionEventArgs ev)
        {
            try
            {
                Win32.OpenPrinterProperties(((Win32.PRINTER_INFO_2)ev.Action.Tag).pPrinterName);
            }
            catch { }
        }


        private void ContextPreferences_Clicked(object sender, EventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;

                Win32.OpenDocumentProperties(((Win32.PRINTER_INFO_2)item.Tag).pPrinterName);
            }
            catch { }
        }

        private void ActionPreferences_Clicked(object sender, ActionEventArgs ev)
        {
            try
            {
                
                Win32.OpenDocumentProperties(((Win32.PRINTER_INFO_2)ev.Action.Tag).pPrinterName);
            }
            catch { }
        }


        /// <summary>
        /// Unlike the properties handlers, delete failures are reported in a message box.
        /// </summary>
        private void ContextDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;

                Win32.PRINTER_INFO_2 queue = (Win32.PRINTER_INFO_2)item.Tag;

                DeleteQueue(queue.pPrinterName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ActionDelete_Clicked(object sender, ActionEventArgs ev)
        {
            try
            {
                Win32.PRINTER_INFO_2 queue = (Win32.PRINTER_INFO_2)ev.Action.Tag;

                DeleteQueue(queue.pPrinterName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Uses the printer tagged on the menu item, and otherwise falls back to the selected row;
        /// when neither has a printer nothing is done.
        /// </summary>
        private void ContextCreate_Clicked(object sender, EventArgs e)
        {
            try
            {
                OPD.PrinterInfo printer = new OPD.PrinterInfo();
                Boolean Success = false;

                MenuItem item = sender as MenuItem;

                if (item.Tag != null)
                {
                    printer = (OPD.PrinterInfo)item.Tag;
                    Success = true;
                }
                else
                {
                    if (DiscoveryListView.SelectedItems.Count > 0)
                    {
                        if (DiscoveryListView.SelectedItems[0].Tag != null)
                        {
                            printer = (OPD.PrinterInfo)DiscoveryListView.SelectedItems[0].Tag;
                            Success = true;
                        }
                    }
                }

                if (Success == true)
                {
                    CreateQueue(printer);
                }
            }
            catch (Exception ex)
            {
                // The message joins the exception text, source, target method and stack trace, and
                // adds the inner exception's text, source and target when there is one.
                string message = ex.Message + "\n" +
                           ex.Source.ToString() + "\n" +
                           ex.TargetSite.ToString() +
                           ex.StackTrace;
                       if (ex.InnerException != null)
                       {
                           message = message +
                            "\n\n" + ex.InnerException.Message + "\n" +
                           ex.InnerException.Source.ToString() + "\n" +
                           ex.InnerException.TargetSite.ToString();
                       }

                       MessageBox.Show(message);
            }
        }

        /// <summary>
        /// The action's Tag is the PrinterInfo set in the selection handler.
        /// </summary>
        private void ActionCreate_Clicked(object sender, ActionEventArgs ev)
        {
            try
            {
                CreateQueue((OPD.PrinterInfo)ev.Action.Tag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Builds a single DeleteQueue action holding the queue name and runs it through ActionForm
        /// as a modal dialog at a fixed position.
        /// </summary>
        private void DeleteQueue(string queuename)
        {
            OPD.PrinterAction[] actions = new OPD.PrinterAction[1];

            actions[0].Type = OPD.PrinterActionType.DeleteQueue;
            actions[0].Data = new string[1] { queuename };


            ActionForm Form = new ActionForm(actions, m_OPD, OPD_snapin.Properties.Resources.DELETE_QUEUE);
            Form.Left = 100;
            Form.Top = 100;
            Form.ShowDialog();

            // Rescans the selected row so its bold style, hidden state, menus and tooltip reflect
            // the deleted queue.
            FindAttachedQueues(DiscoveryListView.SelectedItems[0]);
        }



        private void
        CreateQueue(OPD.PrinterInfo printer)
        {
            // The dialog collects the queue name, driver and share options for this printer.
            CollectInformationForm cif = new CollectInformationForm(m_OPD, printer, false);

            DialogResult Result = cif.ShowDialog();
             
            if (Result == DialogResult.OK)
            {
                // One create action, plus one for sharing, plus one for publishing only when
                // sharing is also chosen; Publish alone adds nothing. Example: Share and Publish
                // both set gives 3 actions: create, share, publish.
                int NumberOfActions = 1;

                if (cif.Share)
                {
                    NumberOfActions++;

                    if (cif.Publish)
                    {
                        NumberOfActions++;
                    }
                }

                OPD.PrinterAction[] actions = new OPD.PrinterAction[NumberOfActions];

                actions[0].Type = OPD.PrinterActionType.CreateQueue;
                // Creation data is the queue name, the driver and the printer's address, which is
                // the same address FindAttachedQueues later matches against.
                actions[0].Data = new string[3] { cif.Queue, cif.Driver, printer.ipv4_address };

                if (cif.Share)
                {
                    actions[1].Type = OPD.PrinterActionType.ShareQueue;
                    actions[1].Data = new string[2] { cif.Queue, cif.ShareName };

                    if (cif.Publish)
                    {
                        actions[2].Type = OPD.PrinterActionType.PublishQueue;
                        actions[2].Data = new string[1] { cif.Queue };
                    }
                }

                ActionForm Form = new ActionForm(actions, m_OPD, OPD_snapin.Properties.Resources.CREATE_QUEUE);
                Form.ShowDialog();

                // Rescans the selected row so the new queue shows up as attached; this only runs
                // when the dialog returned OK.
                FindAttachedQueues(DiscoveryListView.SelectedItems[0]);
            }
        }

        private void SearchPattern_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a search only with a non-empty pattern, while the Find button starts
            // one with any text.
            if (e.KeyCode == Keys.Return && SearchPattern.Text.Length > 0)
            {
                StartDiscovery();
            }
        }

        private void HideQueues_CheckedChanged(object sender, EventArgs e)
        {
            if (HideQueues.Checked)
            {
                // A copy is walked, as removing a row from the list being walked skips the next row.
                foreach (ListViewItem x in new ArrayList(DiscoveryListView.Items))
                {
                    OPD.PrinterInfo printer = (OPD.PrinterInfo)x.Tag;

                    if (printer.attached_queues.Count > 0)
                    {
                        DiscoveryListView.Items.Remove(x);
                    }
                }
            }
            else
            {
                // Puts back the rows removed while the box was checked.
                foreach (ListViewItem x in m_PrintersWithQueues)
                {
                    DiscoveryListView.Items.Add(x);
                }
            }
        }

        /// <summary>
        /// Clicking the current sort column flips the order; clicking another column sorts it
        /// ascending.
        /// </summary>
        private void DiscoveryListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ListviewSorter sorter = DiscoveryListView.ListViewItemSorter as ListviewSorter;

            if (sorter.SortColumn == e.Column)
            {
                if (sorter.SortingOrder == SortOrder.Ascending)
                {
                    sorter.SortingOrder = SortOrder.Descending;
                }
                else
                {
                    sorter.SortingOrder = SortOrder.Ascending;
                }
            }
            else
            {
                sorter.SortColumn = e.Column;
                sorter.SortingOrder = SortOrder.Ascending;
            }

            DiscoveryListView.Sort();

            // Draws the arrow for the chosen column and order on the header.
            DiscoveryListView.SetSortIcon(e.Column, sorter.SortingOrder);
        }


        /// <summary>
        /// Display a tooltip for the list view item
        /// </summary>
        /// <param name="item"></param>
        private void
        ShowItemTooltip(ListViewItem item)
        {
            // Builds a multi-line tip from resource labels and the printer's fields, followed by
            // the names of any attached queues.
            OPD.PrinterInfo printer = (OPD.PrinterInfo)item.Tag;

            string tip = OPD_snapin.Properties.Resources.PRINTER_NAME       + ": "    + printer.name +        "\n" +
                        OPD_snapin.Properties.Resources.MODEL               + ": "    + printer.model +       "\n" +
                        OPD_snapin.Properties.Resources.IP_ADDRESS          + ": "    + printer.ipv4_address  + "\n" +
                        OPD_snapin.Properties.Resources.LOCATION            + ": "    + printer.location;

            if (printer.attached_queues.Count > 0)
            {
                tip = tip + "\n\n" + OPD_snapin.Properties.Resources.ATTACHED_QUEUES + ":";

                foreach (Win32.PRINTER_INFO_2 queue in printer.attached_queues)
                {
                    tip = tip + "\n" + queue.pPrinterName;
                }
            }

            if (item.Tag != null)
            {
                tip = tip + "\n" + item.Tag.ToString();
            }
            else
            {
                tip = tip + "\nNull";
            }

            // Placed 10 pixels right and below the cursor, in this control's coordinates.
            Point Position = this.PointToClient(System.Windows.Forms.Control.MousePosition);
            Position.Offset(10, 10);

            // Moving the mouse switched the tip off; hovering a row switches it on again.
            m_ToolTip.Active = true;
            m_ToolTip.Show(tip, this, Position); 


        }

        /// <summary>
        /// Two hover paths feed the same tip: this item event, and the general hover below, which
        /// finds the row by hit-testing the cursor position.
        /// </summary>
        private void DiscoveryListView_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            ShowItemTooltip(e.Item);
        }

        private void DiscoveryListView_MouseHover(object sender, EventArgs e)
        {
            Point Position = DiscoveryListView.PointToClient(System.Windows.Forms.Control.MousePosition);
            ListViewItem item = DiscoveryListView.GetItemAt(Position.X, Position.Y);
            
            if (item != null)
            {
                ShowItemTooltip(item);
            }
        }

        /// <summary>
        /// Clears the pane on every change, including deselection, so only the newly selected row's
        /// actions remain.
        /// </summary>
        private void 
        DiscoveryListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            m_FormView.ActionsPaneItems.Clear();

            if( e.IsSelected == true )
            {
                // Create is always offered; queue actions are added only when the printer has
                // attached queues.
                OPD.PrinterInfo printer = (OPD.PrinterInfo)e.Item.Tag;

                Microsoft.ManagementConsole.Action action = new Microsoft.ManagementConsole.Action();
                action.DisplayName = OPD_snapin.Properties.Resources.CREATE_QUEUE;
                action.Tag = e.Item.Tag;
                action.Triggered += this.ActionCreate_Clicked;

                m_FormView.ActionsPaneItems.Add(action);

                if (printer.attached_queues.Count > 0)
                {

                    // With several queues each command becomes a group holding one action per
                    // queue, tagged with that queue; with exactly one queue the three actions are
                    // tagged with it directly.
                    if (printer.attached_queues.Count > 1)
                    {
                        ActionGroup agroup = new ActionGroup();
                        agroup.DisplayName = OPD_snapin.Properties.Resources.DOCUMENT_PROPERTIES;

                        ActionGroup pgroup = new ActionGroup();
                        pgroup.DisplayName = OPD_snapin.Properties.Resources.PRINTER_PROPERTIES;

                        ActionGroup dgroup = new ActionGroup();
                        dgroup.DisplayName = OPD_snapin.Properties.Resources.DELETE_QUEUE;

                        foreach (Win32.PRINTER_INFO_2 queue in printer.attached_queues)
                        {
                            Microsoft.ManagementConsole.Action p = new Microsoft.ManagementConsole.Action();
                            p.DisplayName = queue.pPrinterName;
                            p.Tag = queue;

                            p.Triggered += this.ActionPreferences_Clicked;

                            agroup.Items.Add(p);


                            Microsoft.ManagementConsole.Action Properties = new Microsoft.ManagementConsole.Action();
                            Properties.DisplayName = queue.pPrinterName;
                            Properties.Tag = queue;
                            Properties.Triggered += this.ActionProperties_Clicked;

                            pgroup.Items.Add(Properties);


                            Microsoft.ManagementConsole.Action Delete = new Microsoft.ManagementConsole.Action();
                            Delete.DisplayName = queue.pPrinterName;
                            Delete.Tag = queue;
                            Delete.Triggered += this.ActionDelete_Clicked;

                            dgroup.Items.Add(Delete);
                            
                        }

                        m_FormView.ActionsPaneItems.AddRange(new ActionsPaneItem[] { agroup, pgroup, dgroup});

                    }
                    else
                    {
                        Microsoft.ManagementConsole.Action Preferences = new Microsoft.ManagementConsole.Action();
                        Preferences.DisplayName = OPD_snapin.Properties.Resources.DOCUMENT_PROPERTIES;
                        Preferences.Tag = printer.attached_queues[0];
                        Preferences.Triggered += this.ActionPreferences_Clicked;

                        Microsoft.ManagementConsole.Action Properties = new Microsoft.ManagementConsole.Action();
                        Properties.DisplayName = OPD_snapin.Properties.Resources.PRINTER_PROPERTIES;
                        Properties.Tag = printer.attached_queues[0];
                        Properties.Triggered += this.ActionProperties_Clicked;

                        Microsoft.ManagementConsole.Action Delete = new Microsoft.ManagementConsole.Action();
                        Delete.DisplayName = OPD_snapin.Properties.Resources.DELETE_QUEUE;
                        Delete.Tag = printer.attached_queues[0];
                        Delete.Triggered += this.ActionDelete_Clicked;
                        
                        m_FormView.ActionsPaneItems.AddRange(new ActionsPaneItem[] { Preferences, Properties, Delete });
                    }

                }
            }
        }

        /// <summary>
        /// Any mouse move deactivates the tip; ShowItemTooltip activates it again on the next
        /// hover.
        /// </summary>
        private void DiscoveryControl_MouseMove(object sender, MouseEventArgs e)
        {
            m_ToolTip.Active = false;
        }

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            // The settings dialog works on the same OPD connection used for discovery.
            OPD_snapin.Properties.DiscoverySettingsForm DSForm = new OPD_snapin.Properties.DiscoverySettingsForm(m_OPD);
            DSForm.ShowDialog();
        }

        private void DiscoveryControl_Load(object sender, EventArgs e)
        {
            SearchPattern.Focus();
        }

        /// <summary>
        /// Same as the control's own mouse move, so moving over the list also hides the tip.
        /// </summary>
        private void DiscoveryListView_MouseMove(object sender, MouseEventArgs e)
        {
            m_ToolTip.Active = false;
        }
    }
}
