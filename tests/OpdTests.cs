/*
 * Exercises the OPD interface directly. Discover subscribes to PrinterFound and DiscoveryComplete,
 * starts a discovery and blocks for up to 20 seconds on an event that only DiscoveryComplete sets,
 * so the results arrive from another thread. The found list is read only after that event is set.
 * The remaining tests cover queue creation, refresh and PDL lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace OPD_snapin.Tests
{
    /// <summary>The OPD driver's interface (OPD), on the driver manager stand-in.</summary>
    public class OpdTests
    {
        static List<OPD.PrinterInfo> Discover(OPD opd, string pattern)
        {
            List<OPD.PrinterInfo> found = new List<OPD.PrinterInfo>();
            ManualResetEvent complete = new ManualResetEvent(false);
            opd.PrinterFound += e => found.Add(e.Printer);
            opd.DiscoveryComplete += () => complete.Set();
            Assert.True(opd.BeginPrinterDiscovery(pattern, IntPtr.Zero));
            Assert.True(complete.WaitOne(20000));
            return found;
        }

        [Fact]
        public void DiscoveryWithAPatternReportsTheMatchingPrinters()
        {
            List<OPD.PrinterInfo> found = Discover(Spooler.Install(), "laser");

            // Reception matches "laser" as well, and it is reported as a queue while Office-Laser
            // is a network printer.
            Assert.Equal(new[] { "Office-Laser", "Reception" }, found.Select(p => p.name));
            OPD.PrinterInfo office = found[0];
            Assert.Equal(OPD.PrinterType.Network, office.type);
            Assert.Equal("Torritix Laser 300", office.model);
            Assert.Equal("Floor 1, Office", office.location);
            Assert.Equal(1u, office.model_id);
            Assert.Equal("192.0.2.10", office.ipv4_address);
            Assert.Equal(OPD.PrinterType.Queue, found[1].type);
        }

        [Fact]
        public void DiscoveryWithoutAPatternReportsAllPrinters()
        {
            List<OPD.PrinterInfo> found = Discover(Spooler.Install(), string.Empty);

            Assert.Equal(5, found.Count);
            // The ipv4_address field carries whatever address the printer has, here an IPv6 text.
            Assert.Equal("2001:db8::55", found.Single(p => p.name == "Lab-Color").ipv4_address);
        }

        [Fact]
        public void ADiscoveryStartedWhileOneRunsReportsNothing()
        {
            OPD opd = Spooler.Install();
            List<OPD.PrinterInfo> found = new List<OPD.PrinterInfo>();
            List<int> foundAtCompletion = new List<int>();
            ManualResetEvent complete = new ManualResetEvent(false);
            bool secondStarted = false;
            opd.PrinterFound += e =>
            {
                found.Add(e.Printer);
                // The second discovery starts while the first still reads its printers, which it
                // can't finish while this handler waits.
                if (found.Count == 1)
                {
                    // The second BeginPrinterDiscovery still returns true, yet it adds no reports.
                    // The sleep keeps the first discovery blocked in this handler meanwhile.
                    secondStarted = opd.BeginPrinterDiscovery("laser", IntPtr.Zero);
                    Thread.Sleep(500);
                }
            };
            opd.DiscoveryComplete += () => { foundAtCompletion.Add(found.Count); complete.Set(); };

            Assert.True(opd.BeginPrinterDiscovery(string.Empty, IntPtr.Zero));
            Assert.True(complete.WaitOne(20000));
            Assert.True(secondStarted);
            // The sleep leaves time for a second completion to arrive, so [5] proves there was
            // exactly one completion, carrying all five printers of the first discovery.
            Thread.Sleep(500);
            Assert.Equal(new[] { 5 }, foundAtCompletion);
        }

        [Fact]
        public void CreateNewQueueAddsAQueueOnTheAddressAndRefusesATakenName()
        {
            OPD opd = Spooler.Install();

            Assert.True(opd.CreateNewQueue("Accounting", "OPD PCL5", "192.0.2.21"));
            Win32.PRINTER_INFO_2 queue = Spooler.Queue("Accounting");
            Assert.Equal("OPD PCL5", queue.pDriverName);
            Assert.Equal("192.0.2.21", Win32.GetTcpIpPortAddress(queue.pPortName));

            // A taken name is refused and the existing queue keeps its driver. An unknown driver
            // is refused and leaves no queue behind.
            Assert.False(opd.CreateNewQueue("Office Laser", "OPD PCL5", "192.0.2.21"));
            Assert.Equal("Generic / Text Only", Spooler.Queue("Office Laser").pDriverName);
            Assert.False(opd.CreateNewQueue("Other", "No Such Driver", "192.0.2.21"));
            Assert.False(Spooler.HasQueue("Other"));
        }

        [Fact]
        public void RefreshSucceedsOnlyForAQueueOnAnOPDDriver()
        {
            OPD opd = Spooler.Install();
            Assert.True(opd.CreateNewQueue("Accounting", "OPD PS", "192.0.2.21"));

            Assert.True(opd.RefreshOPDQueue("Accounting"));
            Assert.False(opd.RefreshOPDQueue("Front Desk"));
        }

        [Fact]
        public void SupportedPDLsComeFromTheDriversStringTable()
        {
            OPD opd = Spooler.Install();

            // Model 3 gives 515. Model 4 gives 0, which is why the creation dialog offers no
            // driver for the Warehouse-Label printer of model 4.
            Assert.Equal(2 * 256 + 3, opd.GetSupportedPDLs(3));
            Assert.Equal(0, opd.GetSupportedPDLs(4));
        }
    }
}
