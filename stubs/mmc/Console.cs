// Stand-in for the management console that hosts a snap-in: given the snap-in's assembly, it
// creates the SnapIn class that carries a SnapInSettings attribute and shows one window with the
// scope tree, the result pane (the selected node's default view) and the actions pane.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>
    /// Only the view's own and mode action items are listed here; MMC also shows the scope node's
    /// action items and the items of the current selection.
    /// </summary>
    public static class ConsoleHost
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                System.Console.Error.WriteLine("usage: Microsoft.ManagementConsole.exe <snap-in assembly>");
                return 2;
            }
            Application.EnableVisualStyles();
            Application.Run(new ConsoleWindow(CreateSnapIn(Assembly.LoadFrom(args[0]))));
            return 0;
        }

        /// <summary>Creates the assembly's snap-in, the class marked with SnapInSettings.</summary>
        public static SnapIn CreateSnapIn(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
                if (typeof(SnapIn).IsAssignableFrom(type) && type.IsDefined(typeof(SnapInSettingsAttribute), false))
                    return (SnapIn)Activator.CreateInstance(type);
            throw new ArgumentException("no snap-in with a SnapInSettings attribute in " + assembly.FullName);
        }

        /// <summary>Creates and initialises the node's default view.</summary>
        public static View CreateView(ScopeNode node)
        {
            ViewDescription description = node.ViewDescriptions[node.ViewDescriptions.DefaultIndex];
            View view = (View)Activator.CreateInstance(description.ViewType);
            view.ScopeNode = node;
            FormViewDescription form = description as FormViewDescription;
            if (form != null)
            {
                FormView formView = (FormView)view;
                formView.Control = (Control)Activator.CreateInstance(form.ControlType);
                formView.Control.Dock = DockStyle.Fill;
                ((IFormViewControl)formView.Control).Initialize(formView);
            }
            view.Initialize();
            return view;
        }
    }

    public class ConsoleWindow : Form
    {
        private readonly TreeView m_Tree = new TreeView();
        private readonly Panel m_ResultPane = new Panel();
        private readonly FlowLayoutPanel m_ActionsPane = new FlowLayoutPanel();
        private readonly Dictionary<ScopeNode, View> m_Views = new Dictionary<ScopeNode, View>();
        private readonly Dictionary<ScopeNode, Control> m_Panes = new Dictionary<ScopeNode, Control>();
        private View m_Shown;

        public ConsoleWindow(SnapIn snapIn)
        {
            Text = "Console Root - " + snapIn.RootNode.DisplayName;
            Size = new Size(1240, 600);

            m_Tree.Dock = DockStyle.Left;
            m_Tree.Width = 240;
            m_Tree.HideSelection = false;
            m_Tree.ImageList = snapIn.SmallImageList;
            m_Tree.Nodes.Add(TreeNodeFor(snapIn.RootNode));
            m_Tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { ShowNode((ScopeNode)e.Node.Tag); };

            m_ActionsPane.Dock = DockStyle.Right;
            m_ActionsPane.Width = 220;
            m_ActionsPane.FlowDirection = FlowDirection.TopDown;
            m_ActionsPane.WrapContents = false;
            m_ActionsPane.AutoScroll = true;
            m_ActionsPane.BorderStyle = BorderStyle.FixedSingle;

            m_ResultPane.Dock = DockStyle.Fill;

            Controls.Add(m_ResultPane);
            Controls.Add(m_ActionsPane);
            Controls.Add(m_Tree);

            m_Tree.ExpandAll();
            m_Tree.SelectedNode = m_Tree.Nodes[0];
        }

        private static TreeNode TreeNodeFor(ScopeNode node)
        {
            TreeNode tree = new TreeNode(node.DisplayName, node.ImageIndex, node.SelectedImageIndex);
            tree.Tag = node;
            // The tree is built once from the children present at start, so a scope node added
            // later never appears here, whereas MMC shows scope nodes added while it runs.
            foreach (ScopeNode child in node.Children)
                tree.Nodes.Add(TreeNodeFor(child));
            return tree;
        }

        private void ShowNode(ScopeNode node)
        {
            View view;
            if (!m_Views.TryGetValue(node, out view))
            {
                view = ConsoleHost.CreateView(node);
                m_Views.Add(node, view);
                m_Panes.Add(node, PaneFor(view));
                view.ActionsPaneItems.Changed += delegate { if (m_Shown == view) ShowActions(view); };
                view.ModeActionsPaneItems.Changed += delegate { if (m_Shown == view) ShowActions(view); };
            }
            m_ResultPane.Controls.Clear();
            m_ResultPane.Controls.Add(m_Panes[node]);
            m_Shown = view;
            ShowActions(view);
        }

        private static Control PaneFor(View view)
        {
            FormView form = view as FormView;
            if (form != null)
                return form.Control;
            MmcListView list = (MmcListView)view;
            ListView pane = new ListView();
            pane.View = System.Windows.Forms.View.Details;
            pane.FullRowSelect = true;
            pane.Dock = DockStyle.Fill;
            foreach (string column in list.Columns)
                pane.Columns.Add(column, 200);
            foreach (string[] row in list.Rows)
                pane.Items.Add(new ListViewItem(row));
            return pane;
        }

        private void ShowActions(View view)
        {
            m_ActionsPane.SuspendLayout();
            m_ActionsPane.Controls.Clear();
            AddHeading(view.ScopeNode.DisplayName);
            AddItems(view.ModeActionsPaneItems, 0);
            AddItems(view.ActionsPaneItems, 0);
            m_ActionsPane.ResumeLayout();
        }

        private void AddHeading(string text)
        {
            Label heading = new Label();
            heading.Text = text;
            heading.AutoSize = true;
            heading.Font = new Font(Font, FontStyle.Bold);
            m_ActionsPane.Controls.Add(heading);
        }

        private void AddItems(IEnumerable<ActionsPaneItem> items, int indent)
        {
            foreach (ActionsPaneItem item in items)
            {
                Action action = item as Action;
                if (action == null)
                {
                    AddHeading(item.DisplayName);
                    AddItems(((ActionGroup)item).Items, indent + 12);
                    continue;
                }
                LinkLabel link = new LinkLabel();
                link.Text = action.DisplayName;
                link.AutoSize = true;
                link.Margin = new Padding(indent + 6, 3, 3, 3);
                link.LinkClicked += delegate { action.Trigger(); };
                m_ActionsPane.Controls.Add(link);
            }
        }
    }
}
