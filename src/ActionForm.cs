/*
 * Runs a list of printer queue actions on a worker thread while this dialog shows one row per
 * action and a progress bar. The worker first builds the rows through Invoke, then waits on
 * m_StartEvent, which the Shown handler sets through Start. It then runs the actions in order,
 * stopping at the first failure. Every change to a control is marshalled to the UI thread with
 * Invoke, so the window handle must exist before the worker starts. When the run ends, the
 * progress bar is swapped for a Close button.
 */
namespace OPD_snapin
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Threading;
    using OPD_snapin.Properties;

    public partial class ActionForm : Form
    {
        // Form members
        OPD m_OPD;
        /// <summary>
        /// Each action's Data is read as a String[]: index 0 is the queue name on the label, and
        /// further entries depend on the action type (see DoActions).
        /// </summary>
        OPD.PrinterAction[] m_Actions;
        /// <summary>
        /// Parallel to m_Actions: row i uses m_Icons[i] and m_Labels[i]. Both arrays are filled by
        /// SetupDialog on the worker.
        /// </summary>
        PictureBox[] m_Icons;
        Label[] m_Labels;
        /// <summary>
        /// The order of the Add calls in the constructor fixes the indices DoActions uses: 0 is the
        /// arrow for the running step, 1 the tick and 2 the failure icon.
        /// </summary>
        ImageList m_IconList = new ImageList();
        ProgressBar m_Progress;
        Button m_OkButton;

        // Delegates
        delegate void ActionPositionUpdateHandler(int index, int x, int y, int width, int height);
        delegate void FormFinalizingHandler();
        delegate void FormSetupHandler();
        delegate void IconUpdateHandler(int index, Bitmap icon);
        delegate void LabelColorUpdateHandler(int index, Color color);
        delegate void LabelTextUpdateHandler(int index, String text);

        // Thread and event members
        System.Threading.Thread m_Worker;
        /// <summary>
        /// Created unsignalled, so the worker blocks after building the rows until Start is called;
        /// auto-reset lets one Set release one wait.
        /// </summary>
        AutoResetEvent m_StartEvent = new AutoResetEvent(false);

        /// <summary>
        /// Builds only the designer layout: no worker is started and m_Actions stays null.
        /// </summary>
        private ActionForm()
        {
            InitializeComponent();
        }

        public ActionForm(OPD.PrinterAction[] actions, OPD opd, String caption)
            
        {
            InitializeComponent();
            this.Text = caption;
            // Magenta pixels in the icon bitmaps are drawn as transparent by the ImageList.
            Color transparent = Color.Magenta;
            m_IconList.Images.Add(Resources.RIGHT_ARROW_ICON, transparent);
            m_IconList.Images.Add(Resources.TICK_ICON, transparent);
            m_IconList.Images.Add(Resources.DISABLE_ICON, transparent);
            m_OPD = opd;
            m_Actions = actions;
            // The worker calls Invoke at once, which needs the window handle.
            CreateHandle();
            // The thread starts before the form is shown; it can build the rows at once, but it
            // runs no action until Start.
            m_Worker = new System.Threading.Thread(this.ActionWorker);
            m_Worker.Start(null);
        }

        /// <summary>
        /// Takes the Thread.Start argument, which is always null here and not read.
        /// </summary>
        private void ActionWorker(Object o)
        {
            // Builds the rows and the progress bar before the wait, so the dialog is laid out by
            // the time the user can see it, whichever side finishes first.
            SetupDialog();
            
            // Wait for go-ahead
            m_StartEvent.WaitOne(); // block here until the form has been shown
            // Once the dialog is closed, the next Invoke throws, and the filter below ends the
            // worker quietly. While the handle still exists, an exception is not caught here.
            try
            {
                DoActions();
            }
            catch (Exception) when (!IsHandleCreated) { /* the dialog was closed: the steps left are not run */ }
        }

        /// <summary>
        /// This and the following update helpers touch controls, so they are only called through
        /// Invoke on the UI thread.
        /// </summary>
        private void LabelTextUpdate(int index, String text)
        {
            m_Labels[index].Text = text;
        }
        private void LabelColorUpdate(int index, Color color)
        {
            m_Labels[index].ForeColor = color;
        }
        private void ActionPositionUpdate(int index, int x, int y, int width, int height)
        {
            // The label starts 30 px right of the icon's left edge: with x = 20 and a 20 px icon,
            // the icon covers 20 to 40 and the text starts at 50.
            m_Labels[index].Left = x + 30;
            m_Labels[index].Top = y;
            // Setting Parent adds the label to the form's controls; without it, the label never
            // appears.
            m_Labels[index].Parent = this;

            // The text grows when DoActions swaps in result messages, so the width follows the
            // text.
            m_Labels[index].AutoSize = true;

            m_Icons[index].Left = x;
            m_Icons[index].Top = y;
            m_Icons[index].Width = width;
            m_Icons[index].Height = height;
            m_Icons[index].SizeMode = PictureBoxSizeMode.Zoom;
            m_Icons[index].Parent = this;
        }
        /// <summary>
        /// Places the bar just below the last row: with 3 actions, the rows sit at 20, 50 and 80,
        /// the bar at 20 + 3*30 = 110, and the form grows to 100 + 90 = 190 px.
        /// </summary>
        private void FormSetup()
        {
            m_Progress = new ProgressBar();
            m_Progress.Step = 1;
            m_Progress.Minimum = 0;
            // Maximum equals the action count and Step is 1, so each PerformStep in DoActions
            // advances the bar by one action.
            m_Progress.Maximum = m_Actions.Length;
            m_Progress.Left = 20;
            m_Progress.Top = 20 + (m_Actions.Length * 30);
            m_Progress.Height = 10;
            // This leaves a 20 px margin on each side, matching Left = 20.
            m_Progress.Width = this.Width - 40;
            m_Progress.Parent = this;
            m_OkButton = new Button();
            m_OkButton.Text = Resources.CLOSE;
            // The button takes the bar's place and stays hidden until FormFinalize swaps them.
            m_OkButton.Top = m_Progress.Top;
            m_OkButton.Left = m_Progress.Left;
            m_OkButton.Visible = false;
            m_OkButton.Click += new System.EventHandler(m_OkButton_Click);
            m_OkButton.Parent = this;
            this.Height = 100 + (m_Actions.Length * 30);
        }
        /// <summary>
        /// Runs once after the action loop, whether every action succeeded or the loop stopped
        /// early.
        /// </summary>
        private void FormFinalize()
        {
            m_Progress.Visible = false;
            m_OkButton.Visible = true;
        }
        private void IconUpdate(int index, Bitmap icon)
        {
            m_Icons[index].Image = icon;
        }
        /// <summary>
        /// Runs on the worker thread. Controls are created here, but they are only placed on the
        /// form inside Invoke calls.
        /// </summary>
        private void SetupDialog()
        {
            // Init the icons and labels
            m_Icons = new PictureBox[m_Actions.Length];
            m_Labels = new Label[m_Actions.Length];
            for (int i = 0; i < m_Actions.Length; i++)
            {
                m_Icons[i] = new PictureBox();
                m_Labels[i] = new Label();
                
                // Setup labels
                try
                {
                    // Each label reads "<action text>: <queue name>" from Data[0]. An action type
                    // with no case here leaves the label blank, but the row is still placed.
                    switch (m_Actions[i].Type)
                    {
                        case OPD.PrinterActionType.CreateQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.CREATE_QUEUE + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.PublishQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.PUBLISH_QUEUE + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.SaveSettings:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.SAVE_SETTINGS_LABEL + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.ShareQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.SHARE_QUEUE + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.TransferSettings:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.TRANSFER_SETTINGS_LABEL + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.DeleteQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.DELETE_QUEUE + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                        case OPD.PrinterActionType.RenameQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate),
                                i, Resources.RENAME_QUEUE + ": " + ((String[])m_Actions[i].Data)[0]);
                            break;
                    }
                }
                catch (Exception) { /* bad data for that action - we'll see that on processing */}

                // Position the dialogs
                Invoke(new ActionPositionUpdateHandler(ActionPositionUpdate),
                    i, 20, 20 + (i * 30), 20, 20);
            }
            // Runs after the loop so the bar and the button sit below all rows; FormSetup relies
            // on m_Actions.Length for its layout.
            Invoke(new FormSetupHandler(FormSetup));
        }

        void m_OkButton_Click(object sender, EventArgs e)
        {
            // Setting the result before Close makes ShowDialog return OK to the caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Runs the actions in list order on the worker thread. The loop condition stops at the
        /// first action whose result is false, so later rows keep their first label and get no
        /// icon.
        /// </summary>
        void DoActions()
        {
            bool result = true;
            for (int i = 0; (i < m_Actions.Length) && (result != false); i++)
            {
                // The step runs before the action, so the bar counts started actions: with 4
                // actions, the first one shows 1 of 4.
                Invoke(new MethodInvoker(m_Progress.PerformStep)); // Set progress bar
                // The arrow marks the row being worked on until a result icon replaces it.
                Invoke(new IconUpdateHandler(IconUpdate), i, m_IconList.Images[0]);
                try
                {
                    switch (m_Actions[i].Type)
                    {
                        case OPD.PrinterActionType.CreateQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                               Resources.CREATE_NEW_QUEUE_LABEL + ": " + ((String[])m_Actions[i].Data)[0]);
                            // CreateQueue Data holds [queue name, driver name, port name]. A
                            // shorter array throws here and is handled by the catch below as a
                            // failure.
                            result = CreateQueue(((String[])m_Actions[i].Data)[0],  // queue name
                                ((String[])m_Actions[i].Data)[1],   // driver name
                                ((String[])m_Actions[i].Data)[2]);  // port name
                            if (!result)
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.CREATE_QUEUE_ERROR + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            else
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.CREATE_QUEUE_SUCCESSFUL + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            break;
                        case OPD.PrinterActionType.PublishQueue:
                            // Only Data[0] is used for publishing.
                            result = PublishQueue(((String[])m_Actions[i].Data)[0]);
                            if (!result)
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.PUBLISH_QUEUE_ERROR + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            else
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.PUBLISH_QUEUE_SUCCESS + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            break;
                        case OPD.PrinterActionType.ShareQueue:
                            // ShareQueue Data holds [queue name, share name].
                            result = ShareQueue(((String[])m_Actions[i].Data)[0],   // queue name
                                            ((String[])m_Actions[i].Data)[1]);  // share name
                            if (!result)
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.SHARE_QUEUE_ERROR + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            else
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.SHARE_QUEUE_SUCCESS + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            break;
                        case OPD.PrinterActionType.DeleteQueue:
                            // Deletion needs full access to the queue; DeleteQueue returns false
                            // when the queue cannot be opened.
                            result = DeleteQueue(((String[])m_Actions[i].Data)[0]);
                            if (!result)
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.DELETE_QUEUE_ERROR + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            else
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.DELETE_QUEUE_SUCCESS + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            break;
                        case OPD.PrinterActionType.RenameQueue:
                            Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                               Resources.RENAME_QUEUE_LABEL + ": " + ((String[])m_Actions[i].Data)[0]);
                            // RenameQueue Data holds [current name, new name]. The labels keep
                            // showing the old name.
                            result = Win32.RenameQueue(((String[])m_Actions[i].Data)[0],   // queue name
                                               ((String[])m_Actions[i].Data)[1]);  // new queue name
                            if (!result)
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.RENAME_QUEUE_ERROR + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            else
                            {
                                Invoke(new LabelTextUpdateHandler(LabelTextUpdate), i,
                                   Resources.RENAME_QUEUE_SUCCESS + ": " + ((String[])m_Actions[i].Data)[0]);
                            }
                            break;
                        case OPD.PrinterActionType.SaveSettings:
                            break;
                        case OPD.PrinterActionType.TransferSettings:
                            break;
                    }
                }
                catch (Exception e) when (IsHandleCreated)
                {
                    // Totally unexpected (once the dialog is closed, ActionWorker ends the steps)
                    MessageBox.Show("Exception in DoActions: " + e.Message, "BANG!!!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Any exception in the action, such as a bad cast or a short Data array, turns
                    // the step into a failure, so the loop stops after this row.
                    result = false;
                }

                // Set result icon
                if (result)
                {
                    Invoke(new IconUpdateHandler(IconUpdate), i, m_IconList.Images[1]);
                }
                else
                {
                    Invoke(new LabelColorUpdateHandler(LabelColorUpdate), i, Color.Red);
                    Invoke(new IconUpdateHandler(IconUpdate), i, m_IconList.Images[2]);
                }
            }
            // This last Invoke also throws if the dialog was closed, which ActionWorker's filter
            // catches.
            Invoke(new FormFinalizingHandler(FormFinalize));
        }
        /// <summary>
        /// Releases the worker blocked in ActionWorker. A Set made before the worker waits is kept
        /// by the event until that wait.
        /// </summary>
        public void Start()
        {
            m_StartEvent.Set();
        }


        /// <summary>
        /// Passes the call to the OPD object, which builds the new queue.
        /// </summary>
        bool CreateQueue(String queuename, String drivername, String portname)
        {
            return m_OPD.CreateNewQueue(queuename, drivername, portname);
        }
        bool PublishQueue(String queuename)
        {
            // The Win32 call returns false if the queue can't be opened or set.
            return Win32.PublishQueue(queuename);
        }
        bool ShareQueue(String queuename, String sharename)
        {
            // The Win32 call keeps the queue's existing attribute bits and adds the shared flag.
            return Win32.ShareQueue(queuename, sharename);
        }
        bool SaveSettings()
        {
            return false;
        }
        bool TransferSettings()
        {
            return false;
        }


        /// <summary>
        /// Returns false when the queue cannot be opened with full access.
        /// </summary>
        bool DeleteQueue(String queuename)
        {
            return Win32.DeletePrinter(queuename);
        }

        /// <summary>
        /// Shown fires once, after the form first appears, so actions start only once the dialog is
        /// visible.
        /// </summary>
        private void CreateQueueStatusForm_Shown(object sender, EventArgs e)
        {
            this.Start();
        }
    }
}
