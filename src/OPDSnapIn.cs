/*
 * Builds a fixed MMC scope tree: a root node showing a list view, with two child nodes that each
 * open a form view hosting its own control. All setup happens in the constructor, and each node's
 * image index points into SmallImages by the order the icons are added.
 */
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using OPD_snapin.Properties;

namespace OPD_snapin
{
    [SnapInSettings("{98399C24-7A85-4A88-92C5-F5FF70F6AAAF}")]
    [SnapInAbout(
        "fenrilor.snapin.res.dll", ApplicationBaseRelative = true,
        VendorId = 104, DescriptionId = 105,
        DisplayNameId = 106,
        IconId = 102,
        SmallFolderBitmapId = 110,
        SmallFolderSelectedBitmapId = 110,
        LargeFolderBitmapId = 110
    )]
    public class OPDSnapIn : SnapIn {
        // Main Snapin Node
        public OPDSnapIn() {
            // Add the root node
            RootNode = new ScopeNode();
            RootNode.DisplayName = "Torritix OPD Management";

            // Add the node icons
            SmallImages.Add(Resources.OPD_ICON);
            // Add order sets the indexes: OPD_ICON is 0, PRINTER_ICON is 1, NETWORK_PRINTER_ICON
            // is 2, so reordering these lines changes every node's icon.
            SmallImages.Add(Resources.PRINTER_ICON);
            SmallImages.Add(Resources.NETWORK_PRINTER_ICON);
            RootNode.ImageIndex = 0;
            
            // Add a ListView as a view description
            MmcListViewDescription optionsListView = new MmcListViewDescription();
            optionsListView.DisplayName = "Options";
            optionsListView.ViewType = typeof(SelectionListView);
            RootNode.ViewDescriptions.Add(optionsListView);
            // Index 0 picks the Options list view, the only view added to the root.
            RootNode.ViewDescriptions.DefaultIndex = 0;

            // Add a scope node with a FormView as a child of the RootNode
            FormViewDescription discoveryForm = new FormViewDescription();
            discoveryForm.DisplayName = "Discovery";
            discoveryForm.ViewType = typeof(DiscoveryFormView);
            // ViewType is the view class and ControlType is the control it hosts; the two must be
            // set as a pair.
            discoveryForm.ControlType = typeof(DiscoveryControl);
            discoveryNode = new ScopeNode();
            discoveryNode.DisplayName = "Discover/Add New Printers";
            discoveryNode.ViewDescriptions.Add(discoveryForm);
            discoveryNode.ViewDescriptions.DefaultIndex = 0;
            // Index 2 is NETWORK_PRINTER_ICON, given the add order above.
            discoveryNode.ImageIndex = 2;
            discoveryNode.SelectedImageIndex = 2;
            RootNode.Children.Add(discoveryNode);

            // Add "Manage Queues" form
            manageQueuesNode = new ScopeNode();
            FormViewDescription manageQueuesForm = new FormViewDescription();
            // The form and its node show the same resource string.
            manageQueuesForm.DisplayName = Resources.MANAGE_QUEUES;
            manageQueuesForm.ViewType = typeof(ManageQueuesFormView);
            manageQueuesForm.ControlType = typeof(ManageQueuesControl);
            manageQueuesNode.DisplayName = Resources.MANAGE_QUEUES;
            manageQueuesNode.ViewDescriptions.Add(manageQueuesForm);
            manageQueuesNode.ViewDescriptions.DefaultIndex = 0;
            // Index 1 is PRINTER_ICON.
            manageQueuesNode.ImageIndex = 1;
            manageQueuesNode.SelectedImageIndex = 1;
            RootNode.Children.Add(manageQueuesNode);
        }

        /// <summary>
        /// Both fields are set once in the constructor to the root's two child nodes.
        /// </summary>
        private ScopeNode discoveryNode;
        private ScopeNode manageQueuesNode;
    }
}
