using Microsoft.ManagementConsole;

namespace OPD_snapin
{
    /// <summary>
    /// The root node's "Options" list: one row per child node.
    /// </summary>
    public class SelectionListView : MmcListView
    {
        protected override void OnInitialize()
        {
            Columns.Add(OPD_snapin.Properties.Resources.NAME);

            foreach (ScopeNode child in ScopeNode.Children)
            {
                Rows.Add(new string[] { child.DisplayName });
            }
        }
    }
}
