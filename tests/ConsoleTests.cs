/*
 * Checks the snap-in as the console host builds it. CreateSnapIn finds the class by its
 * SnapInSettings attribute, and that class gives a root with two children and three small images.
 * The root's default view is a selection list whose first column names the two children, and each
 * child's default view is a form view holding its own control.
 */
using System.Linq;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Xunit;

namespace OPD_snapin.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void TheConsoleShowsTheRootsOptionsAndEachChildsView()
        {
            Spooler.Install();
            SnapIn snapIn = ConsoleHost.CreateSnapIn(typeof(OPDSnapIn).Assembly);
            ScopeNode root = snapIn.RootNode;

            Assert.Equal("Torritix OPD Management", root.DisplayName);
            Assert.Equal(new[] { "Discover/Add New Printers", "Manage Queues" }, root.Children.Select(c => c.DisplayName));
            Assert.Equal(3, snapIn.SmallImages.Count);
            Assert.Equal(new[] { 0, 2, 1 }, new[] { root.ImageIndex, root.Children[0].ImageIndex, root.Children[1].ImageIndex });

            // Assert.IsType returns the checked value typed, so one call both checks the view's
            // type and gives the list whose rows are read next.
            SelectionListView options = Assert.IsType<SelectionListView>(ConsoleHost.CreateView(root));
            Assert.Equal(new[] { "Discover/Add New Printers", "Manage Queues" }, options.Rows.Select(r => r[0]));

            FormView discovery = Assert.IsType<DiscoveryFormView>(ConsoleHost.CreateView(root.Children[0]));
            Assert.IsType<DiscoveryControl>(discovery.Control);
            FormView queues = Assert.IsType<ManageQueuesFormView>(ConsoleHost.CreateView(root.Children[1]));
            Assert.IsType<ManageQueuesControl>(queues.Control);
        }
    }
}
