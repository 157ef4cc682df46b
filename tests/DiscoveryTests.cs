/*
 * Drives the discovery view the way the console creates it. ShowDiscovery builds the first child's
 * default view and hosts its control in a shown form. Search fills the pattern box, clicks Find
 * and then pumps until Find is enabled again, which is how every test here waits for the discovery
 * to end before reading the list. Controls are reached by their field names through Spooler.Field,
 * so renaming one of those fields breaks these tests at run time rather than at compile time. The
 * last test exercises the discovery settings dialog on its own.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using OPD_snapin.Properties;
using Xunit;

namespace OPD_snapin.Tests
{
    /// <summary>The Discovery view, through DiscoveryControl as the console creates it.</summary>
    public class DiscoveryTests
    {
        static DiscoveryControl ShowDiscovery()
        {
            Spooler.Install();
            SnapIn snapIn = ConsoleHost.CreateSnapIn(typeof(OPDSnapIn).Assembly);
            FormView view = (FormView)ConsoleHost.CreateView(snapIn.RootNode.Children[0]);
            Form host = new Form();
            host.Controls.Add(view.Control);
            host.Show();
            return (DiscoveryControl)view.Control;
        }

        static void Search(DiscoveryControl control, string pattern)
        {
            Button find = Spooler.Field<Button>(control, "FindButton");
            Spooler.Field<TextBox>(control, "SearchPattern").Text = pattern;
            find.PerformClick();
            // Find must be disabled while a search runs; if it stayed enabled, the pump below
            // would return at once, before any row was added.
            Assert.False(find.Enabled);
            Spooler.Pump(() => find.Enabled);
        }

        static ListViewDoubleBuffer List(DiscoveryControl control)
        {
            return Spooler.Field<ListViewDoubleBuffer>(control, "DiscoveryListView");
        }

        static string[] Names(DiscoveryControl control)
        {
            return List(control).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void ASearchListsTheMatchingPrintersAndASecondOneReplacesThem()
        {
            DiscoveryControl control = ShowDiscovery();

            Search(control, "laser");
            // The subitems run name, location, address, model. Only the Office-Laser row is bold
            // here, and the status label reads PRINTERS_FOUND followed by ": 2".
            Assert.Equal(new[] { "Office-Laser", "Reception" }, Names(control));
            ListViewItem office = List(control).Items[0];
            Assert.Equal(new[] { "Office-Laser", "Floor 1, Office", "192.0.2.10", "Torritix Laser 300" }, office.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.True(office.Font.Bold);
            Assert.Equal(Resources.PRINTERS_FOUND + ": 2", Spooler.Field<ToolStripStatusLabel>(control, "PrintersFoundLabel").Text);

            // An empty pattern lists all five printers. Lab-Color, which has no bold font, shows
            // image 3.
            Search(control, string.Empty);
            Assert.Equal(5, Names(control).Length);
            ListViewItem lab = List(control).Items.Cast<ListViewItem>().Single(i => i.Text == "Lab-Color");
            Assert.False(lab.Font.Bold);
            Assert.Equal(3, lab.ImageIndex);
        }

        [Fact]
        public void HidingPrintersWithQueuesRemovesThemUntilCleared()
        {
            DiscoveryControl control = ShowDiscovery();
            CheckBox hide = Spooler.Field<CheckBox>(control, "HideQueues");
            Search(control, string.Empty);

            hide.Checked = true;
            // With hiding on, three rows remain, so Office-Laser and Reception are the two
            // printers that have queues.
            Assert.Equal(new[] { "Accounting-MFP", "Lab-Color", "Warehouse-Label" }, Names(control).OrderBy(n => n));
            hide.Checked = false;
            Assert.Equal(5, Names(control).Length);

            // After a queue is deleted its printer's row is refreshed, as DeleteQueue does.
            Assert.True(Win32.DeletePrinter("Front Desk"));
            ListViewItem reception = List(control).Items.Cast<ListViewItem>().Single(i => i.Text == "Reception");
            // FindAttachedQueues is non-public and is found by name, so renaming it or changing
            // its single row parameter makes this line fail. After Front Desk is gone, the
            // refreshed Reception row no longer counts as having a queue, and hiding leaves four
            // rows with only Office-Laser hidden.
            typeof(DiscoveryControl).GetMethod("FindAttachedQueues", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { reception });
            hide.Checked = true;
            Assert.Equal(4, Names(control).Length);
            hide.Checked = false;
            Assert.Equal(5, Names(control).Length);

            // A queue created for the first row, then a new search: the first two rows have queues.
            Assert.True(OPD.GetOPD(System.Environment.MachineName).CreateNewQueue("Accounting", "OPD PCL5", "192.0.2.21"));
            Search(control, string.Empty);
            hide.Checked = true;
            Assert.Equal(new[] { "Lab-Color", "Reception", "Warehouse-Label" }, Names(control).OrderBy(n => n));
            hide.Checked = false;
            Assert.Equal(5, Names(control).Length);
        }

        [Fact]
        public void AColumnClickSortsAscendingAndASecondOneDescending()
        {
            DiscoveryControl control = ShowDiscovery();
            Search(control, string.Empty);
            // ListView.OnColumnClick raises ColumnClick, so invoking it stands in for a click on
            // the header.
            MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic);
            ListView list = List(control);

            // Column 1 is the location column. The first click sorts ascending and puts a mark at
            // the end of the header text; the second click reverses the order exactly and changes
            // the mark.
            click.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
            Assert.Equal(new[] { "Office-Laser", "Accounting-MFP", "Reception", "Lab-Color", "Warehouse-Label" }, Names(control));
            Assert.EndsWith("\u25B2", list.Columns[1].Text);

            click.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
            Assert.Equal(new[] { "Warehouse-Label", "Lab-Color", "Reception", "Accounting-MFP", "Office-Laser" }, Names(control));
            Assert.EndsWith("\u25BC", list.Columns[1].Text);

            // Sorting by name also puts column 1's header back to the bare LOCATION text, so the
            // mark leaves the column that had it.
            click.Invoke(list, new object[] { new ColumnClickEventArgs(0) });
            Assert.Equal(Names(control).OrderBy(n => n), Names(control));
            Assert.Equal(Resources.LOCATION, list.Columns[1].Text);
        }

        [Fact]
        public void HoveringARowAfterTheMouseMovedShowsItsToolTip()
        {
            DiscoveryControl control = ShowDiscovery();
            Search(control, "office");
            ListView list = List(control);
            ToolTip tip = Spooler.Field<ToolTip>(control, "m_ToolTip");

            // OnMouseMove is declared on Control and OnItemMouseHover on ListView, which is why
            // each is looked up on its own type. A move alone leaves the tip inactive; only the
            // hover that follows the move activates it.
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0) });
            Assert.False(tip.Active);
            typeof(ListView).GetMethod("OnItemMouseHover", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ListViewItemMouseHoverEventArgs(list.Items[0]) });
            Assert.True(tip.Active);
        }

        [Fact]
        public void ASettingsSwitchIsSavedWithoutChangingTheOtherProtocols()
        {
            OPD opd = Spooler.Install();
            using (DiscoverySettingsForm form = new DiscoverySettingsForm(opd))
            {
                form.Show();
                // The community box starts with the PUBLIC resource text and SNMP starts checked.
                Assert.Equal(Resources.PUBLIC, Spooler.Field<TextBox>(form, "Community").Text);
                Assert.True(Spooler.Field<CheckBox>(form, "UseSNMP").Checked);
                Spooler.Field<CheckBox>(form, "UseSNMP").Checked = false;
                Spooler.Field<Button>(form, "OKButton").PerformClick();
            }

            // Only the unchecked switch changes; LDAP and MSRPRN keep their values after OK.
            Assert.False(opd.UseSNMP);
            Assert.True(opd.UseLDAP);
            Assert.True(opd.UseMSRPRN);
            // This form is never shown, yet LDAP reads checked, so the saved values are in the
            // boxes from construction.
            using (DiscoverySettingsForm form = new DiscoverySettingsForm(opd))
            {
                Assert.False(Spooler.Field<CheckBox>(form, "UseSNMP").Checked);
                Assert.True(Spooler.Field<CheckBox>(form, "UseLDAP").Checked);
            }
        }
    }
}
