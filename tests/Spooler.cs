/*
 * Gives each test an isolated spooler store. Install points WINAPI_STORE at a new temp file, runs
 * the install script under sh, then fetches the local OPD and clears two of its private fields.
 * Queue and HasQueue look up queues from Win32.GetPrintQueues by exact name. RunActions shows an
 * ActionForm and calls Pump until the form's OK button is visible. Tests run one at a time because
 * these environment variables are process-wide.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using OPD_snapin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OPD_snapin.Tests
{
    /// <summary>Each test's own spooler store, with the OPD stand-in installed into it.</summary>
    static class Spooler
    {
        /// <summary>
        /// Root is the parent of this source file's folder, found through CallerFilePath when the
        /// file is compiled, so the script path does not depend on the working directory.
        /// </summary>
        static readonly string Root = Path.GetDirectoryName(SourceFolder());

        static Spooler()
        {
            // Runs once, before the class is first used, so the whole test run shares one fresh
            // registry path under the temp folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "opd-tests-" + Guid.NewGuid()));
        }

        static string SourceFolder([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>A fresh store with the OPD drivers and two plain queues; the local OPD's listeners dropped.</summary>
        public static OPD Install()
        {
            string store = Path.Combine(Path.GetTempPath(), "opd-tests-" + Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("WINAPI_STORE", store);
            // The quotes keep a script path with spaces as one argument.
            Process install = Process.Start(new ProcessStartInfo("sh", "\"" + Path.Combine(Root, "stubs/opd/install.sh") + "\"") { UseShellExecute = false });
            install.WaitForExit();
            Assert.Equal(0, install.ExitCode);
            OPD opd = OPD.GetOPD(Environment.MachineName);
            // Setting these fields to null drops the listeners, as the summary says.
            typeof(OPD).GetField("PrinterFound", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(opd, null);
            typeof(OPD).GetField("DiscoveryComplete", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(opd, null);
            return opd;
        }

        public static Win32.PRINTER_INFO_2 Queue(string name)
        {
            foreach (Win32.PRINTER_INFO_2 queue in Win32.GetPrintQueues(string.Empty))
                if (queue.pPrinterName == name)
                    return queue;
            // A missing name fails the test with that name in the message.
            throw new Xunit.Sdk.XunitException("no queue " + name);
        }

        public static bool HasQueue(string name)
        {
            return Array.Exists(Win32.GetPrintQueues(string.Empty), q => q.pPrinterName == name);
        }

        /// <summary>Processes window messages until the condition holds (20 s at most).</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // The condition is checked before any pumping, so a condition that already holds
            // returns at once.
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            // If the field is not found, GetField returns null and this throws
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Runs the progress dialog on its steps until it offers Close.</summary>
        public static Label[] RunActions(OPD opd, params OPD.PrinterAction[] actions)
        {
            using (ActionForm form = new ActionForm(actions, opd, "test"))
            {
                form.Show();
                // The null check covers the time before the form has set its button field.
                Pump(() => Field<Button>(form, "m_OkButton") != null && Field<Button>(form, "m_OkButton").Visible);
                return Field<Label[]>(form, "m_Labels");
            }
        }

        public static OPD.PrinterAction Action(OPD.PrinterActionType type, params string[] data)
        {
            OPD.PrinterAction action = new OPD.PrinterAction();
            action.Type = type;
            action.Data = data;
            return action;
        }
    }
}
