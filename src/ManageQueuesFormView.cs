using Microsoft.ManagementConsole;

namespace OPD_snapin
{
    /// <summary>
    /// The form view of the Manage Queues node; it hosts a ManageQueuesControl.
    /// </summary>
    public class ManageQueuesFormView : FormView
    {
    }
}
