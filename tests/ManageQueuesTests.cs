/*
 * Checks the queue management view and the OPD queue operations behind it. Each test starts from
 * Spooler.Install and then reads queues back through Spooler.Queue and Win32. Together the tests
 * cover which actions a selected queue offers, conversion with and without keeping the old queue,
 * and renaming through the progress dialog.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Xunit;

namespace OPD_snapin.Tests
{
    /// <summary>Converting and renaming queues.</summary>
    public class ManageQueuesTests
    {
        /// <summary>
        /// The Win32 printer attribute flags for shared (0x8) and published (0x2000), combined.
        /// </summary>
        const uint SharedAndPublished = 0x2008;

        [Fact]
        public void TheViewListsTheQueuesAndOffersRefreshOnlyForAnOPDQueue()
        {
            OPD opd = Spooler.Install();
            Assert.True(opd.CreateNewQueue("Accounting", "OPD PS", "192.0.2.21"));
            SnapIn snapIn = ConsoleHost.CreateSnapIn(typeof(OPDSnapIn).Assembly);
            FormView view = (FormView)ConsoleHost.CreateView(snapIn.RootNode.Children[1]);
            Form host = new Form();
            host.Controls.Add(view.Control);
            host.Show();
            ListView list = Spooler.Field<ListView>(view.Control, "QueueListView");

            Assert.Equal(new[] { "Office Laser", "Front Desk", "Accounting" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            // Office Laser uses the Generic / Text Only driver, so it offers Convert only.
            // Accounting is on OPD PS, so selecting it adds Refresh.
            list.Items[0].Selected = true;
            Assert.Equal(new[] { OPD_snapin.Properties.Resources.CONVERT }, view.ActionsPaneItems.Select(a => a.DisplayName));
            list.Items[2].Selected = true;
            Assert.Equal(new[] { OPD_snapin.Properties.Resources.CONVERT, OPD_snapin.Properties.Resources.REFRESH_PRINTER_ACCESSORIES }, view.ActionsPaneItems.Select(a => a.DisplayName));
        }

        [Fact]
        public void ConvertingKeepsTheOldQueueUnderTheNewNameAndSharesAndPublishesTheNewOne()
        {
            OPD opd = Spooler.Install();

            Assert.True(opd.ConvertQueue("Office Laser", "OPD PCL5", "IP_192.0.2.10", true, "Office Laser old"));

            Win32.PRINTER_INFO_2 old = Spooler.Queue("Office Laser old");
            Assert.Equal("Generic / Text Only", old.pDriverName);
            Assert.Equal("IP_192.0.2.10", old.pPortName);
            Win32.PRINTER_INFO_2 converted = Spooler.Queue("Office Laser");
            Assert.Equal("OPD PCL5", converted.pDriverName);
            Assert.Equal("192.0.2.10", Win32.GetTcpIpPortAddress(converted.pPortName));
            Assert.Equal("OfficeLaser", converted.pShareName);
            Assert.Equal(SharedAndPublished, converted.Attributes);
        }

        [Fact]
        public void ConvertingWithoutKeepingReplacesTheOldQueue()
        {
            OPD opd = Spooler.Install();
            int count = Win32.GetPrintQueues(string.Empty).Length;

            Assert.True(opd.ConvertQueue("Front Desk", "OPD PS", "IP_192.0.2.30", false, string.Empty));

            // The queue count is unchanged, so the old queue was replaced rather than added to.
            // The converted queue's attributes stay 0, so it is neither shared nor published.
            Assert.Equal(count, Win32.GetPrintQueues(string.Empty).Length);
            Win32.PRINTER_INFO_2 converted = Spooler.Queue("Front Desk");
            Assert.Equal("OPD PS", converted.pDriverName);
            Assert.Equal(0u, converted.Attributes);
            // An unknown driver makes the conversion fail.
            Assert.False(opd.ConvertQueue("Office Laser", "No Such Driver", "IP_192.0.2.10", true, "Office Laser old"));
        }

        [Fact]
        public void TheProgressDialogRenamesTheQueue()
        {
            OPD opd = Spooler.Install();

            Spooler.RunActions(opd, Spooler.Action(OPD.PrinterActionType.RenameQueue, "Front Desk", "Reception Desk"));

            Assert.False(Spooler.HasQueue("Front Desk"));
            // The renamed queue keeps its original port.
            Assert.Equal("IP_192.0.2.30", Spooler.Queue("Reception Desk").pPortName);
        }
    }
}
