using System;
using Microsoft.ManagementConsole;

namespace OPD_snapin
{
    /// <summary>
    /// The form view of the Discovery node; it hosts a DiscoveryControl.
    /// </summary>
    public class DiscoveryFormView : FormView
    {
        protected override void OnInitialize()
        {
            // The control searches through the OPD driver of this machine's spooler.
            ((DiscoveryControl)Control).SetServer(Environment.MachineName);
        }
    }
}
