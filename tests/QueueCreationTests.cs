/*
 * Tests the queue creation dialog and the progress dialog that carries out printer actions.
 * Printer builds a PrinterInfo with only a name, model id and fixed address. Accepted reads the
 * dialog's verdict as the OK button's enabled state, which the dialog updates as fields change.
 * Progress tests pass actions to Spooler.RunActions and read the per-step labels it returns, one
 * per action in order.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OPD_snapin.Tests
{
    /// <summary>Creating and deleting a found printer's queues: the creation dialog and the progress dialog.</summary>
    public class QueueCreationTests
    {
        static OPD.PrinterInfo Printer(string name, uint model)
        {
            OPD.PrinterInfo printer = new OPD.PrinterInfo();
            printer.name = name;
            printer.model_id = model;
            printer.ipv4_address = "192.0.2.21";
            return printer;
        }

        static CollectInformationForm Open(OPD opd, OPD.PrinterInfo printer, bool conversion)
        {
            CollectInformationForm form = new CollectInformationForm(opd, printer, conversion);
            form.Show();
            return form;
        }

        static T Get<T>(CollectInformationForm form, string name)
        {
            return Spooler.Field<T>(form, name);
        }

        static bool Accepted(CollectInformationForm form)
        {
            return Get<Button>(form, "OKButton").Enabled;
        }

        [Fact]
        public void TheDialogOffersTheConsolesOPDDriversWithThePrintersPDLSelected()
        {
            OPD opd = Spooler.Install();

            CollectInformationForm form = Open(opd, Printer("Accounting-MFP", 2), false);
            Assert.Equal("Accounting-MFP", form.Queue);
            // The list holds the three OPD drivers. Model 2 preselects OPD PCLXL, and model 4
            // selects none, so OK is disabled and the driver label turns red.
            Assert.Equal(new[] { "OPD PCL5", "OPD PCLXL", "OPD PS" }, Get<ComboBox>(form, "DriverName").Items.Cast<string>());
            Assert.Equal("OPD PCLXL", form.Driver);
            Assert.True(Accepted(form));

            form = Open(opd, Printer("Warehouse-Label", 4), false);
            Assert.Equal(string.Empty, form.Driver);
            Assert.False(Accepted(form));
            Assert.Equal(Color.Red, Get<Label>(form, "DriverLabel").ForeColor);
        }

        [Fact]
        public void CreatingRefusesAnEmptyOrTakenQueueNameAndATakenOrEmptyShareName()
        {
            CollectInformationForm form = Open(Spooler.Install(), Printer("Office Laser", 1), false);
            TextBox queue = Get<TextBox>(form, "QueueName");
            TextBox share = Get<TextBox>(form, "Share_Keep_Name");

            // Office Laser already exists, so the dialog opens refusing its own default name.
            Assert.False(Accepted(form));
            Assert.True(Get<PictureBox>(form, "QueueExclaim").Visible);
            Assert.Equal(Color.Red, Get<Label>(form, "QueueNameLabel").ForeColor);
            queue.Text = string.Empty;
            Assert.False(Accepted(form));
            queue.Text = "Office Laser 2";
            Assert.True(Accepted(form));
            Assert.False(Get<PictureBox>(form, "QueueExclaim").Visible);

            // Checking Share_Keep fills the share name from the queue name. OfficeLaser is already
            // taken, and an empty share name is refused as well.
            Get<CheckBox>(form, "Share_Keep").Checked = true;
            Assert.Equal("Office Laser 2", form.ShareName);
            Assert.True(Accepted(form));
            share.Text = "OfficeLaser";
            Assert.False(Accepted(form));
            Assert.True(Get<PictureBox>(form, "ShareExclaim").Visible);
            Assert.Equal(Color.Red, Get<Label>(form, "ShareKeepQueueLabel").ForeColor);
            share.Text = string.Empty;
            Assert.False(Accepted(form));
        }

        [Fact]
        public void ConvertingAllowsTheQueuesOwnNameButNotKeepingTheOldQueueUnderIt()
        {
            CollectInformationForm form = Open(Spooler.Install(), Printer("Office Laser", 1), true);

            // When converting, the same checkbox and text box name the kept old queue. It defaults
            // to the queue's own name, which is refused until another name is given.
            Assert.True(Accepted(form));
            Get<CheckBox>(form, "Share_Keep").Checked = true;
            Assert.Equal("Office Laser", form.ShareName);
            Assert.False(Accepted(form));
            Get<TextBox>(form, "Share_Keep_Name").Text = "Office Laser old";
            Assert.True(Accepted(form));
        }

        [Fact]
        public void TheProgressDialogCreatesSharesAndPublishesTheQueue()
        {
            OPD opd = Spooler.Install();

            // The worker may touch the dialog's controls only through Invoke.
            Label[] labels;
            // This static switch makes WinForms throw when a control is touched from a thread
            // other than its creator. It is reset in finally because it applies process-wide.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                labels = Spooler.RunActions(opd,
                    Spooler.Action(OPD.PrinterActionType.CreateQueue, "Accounting", "OPD PCL5", "192.0.2.21"),
                    Spooler.Action(OPD.PrinterActionType.ShareQueue, "Accounting", "AcctShare"),
                    Spooler.Action(OPD.PrinterActionType.PublishQueue, "Accounting"));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }

            Win32.PRINTER_INFO_2 queue = Spooler.Queue("Accounting");
            Assert.Equal("192.0.2.21", Win32.GetTcpIpPortAddress(queue.pPortName));
            Assert.Equal("AcctShare", queue.pShareName);
            // 0x2008 is the shared-and-published value, and labels[2] belongs to the publish step.
            Assert.Equal(0x2008u, queue.Attributes);
            Assert.StartsWith(OPD_snapin.Properties.Resources.PUBLISH_QUEUE_SUCCESS, labels[2].Text);
        }

        [Fact]
        public void AFailingStepStopsTheStepsAfterIt()
        {
            OPD opd = Spooler.Install();

            Label[] labels = Spooler.RunActions(opd,
                Spooler.Action(OPD.PrinterActionType.CreateQueue, "Front Desk", "OPD PCL5", "192.0.2.21"),
                Spooler.Action(OPD.PrinterActionType.ShareQueue, "Front Desk", "Desk"));

            // Front Desk already exists, so creation fails and its label turns red. The share
            // label keeps its initial text, showing the share step never ran and the queue stays
            // unshared.
            Assert.StartsWith(OPD_snapin.Properties.Resources.CREATE_QUEUE_ERROR, labels[0].Text);
            Assert.Equal(Color.Red, labels[0].ForeColor);
            Assert.Equal(OPD_snapin.Properties.Resources.SHARE_QUEUE + ": Front Desk", labels[1].Text);
            Assert.Equal(string.Empty, Spooler.Queue("Front Desk").pShareName);
        }

        [Fact]
        public void ClosingTheProgressDialogDuringItsStepsEndsTheStepsLeft()
        {
            OPD opd = Spooler.Install();
            ActionForm form = new ActionForm(new[] {
                Spooler.Action(OPD.PrinterActionType.CreateQueue, "Accounting", "OPD PCL5", "192.0.2.21"),
                Spooler.Action(OPD.PrinterActionType.ShareQueue, "Accounting", "AcctShare") }, opd, "test");
            // The test waits until m_OkButton is set before reading m_Labels.
            Spooler.Pump(() => Spooler.Field<Button>(form, "m_OkButton") != null);
            // The user closes the dialog while the first step runs.
            Label created = Spooler.Field<Label[]>(form, "m_Labels")[0];
            created.TextChanged += delegate
            {
                // The dialog closes as soon as the first label shows the creating text, that is,
                // while that step runs.
                if (created.Text.StartsWith(OPD_snapin.Properties.Resources.CREATE_NEW_QUEUE_LABEL))
                    form.Close();
            };

            form.Show();
            Thread worker = Spooler.Field<Thread>(form, "m_Worker");
            // The test waits for the worker to end. The queue being created still exists, but the
            // share step after it never ran.
            Spooler.Pump(() => !worker.IsAlive);

            Assert.True(Spooler.HasQueue("Accounting"));
            Assert.Equal(string.Empty, Spooler.Queue("Accounting").pShareName);
        }

        [Fact]
        public void TheProgressDialogDeletesTheQueue()
        {
            OPD opd = Spooler.Install();

            Spooler.RunActions(opd, Spooler.Action(OPD.PrinterActionType.DeleteQueue, "Front Desk"));

            // A delete action removes the queue.
            Assert.False(Spooler.HasQueue("Front Desk"));
        }
    }
}
