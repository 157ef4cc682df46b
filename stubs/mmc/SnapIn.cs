// Stand-in for the Microsoft.ManagementConsole API (MMC 3.0): only the types and members that the
// snap-in calls, written from those calls. The console that hosts them is Console.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid) { Guid = guid; }
        public string Guid { get; private set; }
    }

    /// <summary>Names the snap-in's about resources; the stand-in console does not read them.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInAboutAttribute : Attribute
    {
        public SnapInAboutAttribute(string resourceModule) { ResourceModule = resourceModule; }
        public string ResourceModule { get; private set; }
        public bool ApplicationBaseRelative { get; set; }
        public int VendorId { get; set; }
        public int DescriptionId { get; set; }
        public int DisplayNameId { get; set; }
        public int IconId { get; set; }
        public int SmallFolderBitmapId { get; set; }
        public int SmallFolderSelectedBitmapId { get; set; }
        public int LargeFolderBitmapId { get; set; }
    }

    public class SnapIn
    {
        private readonly ImageList m_SmallImages = new ImageList();

        public ScopeNode RootNode { get; set; }

        /// <summary>The scope tree's images, picked by ScopeNode.ImageIndex.</summary>
        public ImageList.ImageCollection SmallImages { get { return m_SmallImages.Images; } }

        internal ImageList SmallImageList { get { return m_SmallImages; } }
    }

    public class ScopeNode
    {
        public ScopeNode()
        {
            ViewDescriptions = new ViewDescriptionCollection();
            Children = new List<ScopeNode>();
        }
        public string DisplayName { get; set; }
        public int ImageIndex { get; set; }
        public int SelectedImageIndex { get; set; }
        public ViewDescriptionCollection ViewDescriptions { get; private set; }
        public List<ScopeNode> Children { get; private set; }
    }

    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
    }

    public class MmcListViewDescription : ViewDescription { }

    public class FormViewDescription : ViewDescription
    {
        public Type ControlType { get; set; }
    }

    public class ViewDescriptionCollection : List<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }

    /// <summary>A view in the result pane, created by the console once per node.</summary>
    public abstract class View
    {
        protected View()
        {
            ActionsPaneItems = new ActionsPaneItemCollection();
            ModeActionsPaneItems = new ActionsPaneItemCollection();
        }
        public ScopeNode ScopeNode { get; internal set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        public ActionsPaneItemCollection ModeActionsPaneItems { get; private set; }

        /// <summary>Called by the console once the view is set up.</summary>
        protected virtual void OnInitialize() { }

        internal void Initialize() { OnInitialize(); }
    }

    /// <summary>A view that hosts a Windows Forms control (its description's ControlType).</summary>
    public class FormView : View
    {
        public Control Control { get; internal set; }
    }

    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    /// <summary>A list view: the console shows its columns and rows.</summary>
    public class MmcListView : View
    {
        public MmcListView()
        {
            Columns = new List<string>();
            Rows = new List<string[]>();
        }
        public List<string> Columns { get; private set; }
        public List<string[]> Rows { get; private set; }
    }

    public abstract class ActionsPaneItem
    {
        public string DisplayName { get; set; }
    }

    public class Action : ActionsPaneItem
    {
        public object Tag { get; set; }
        public event EventHandler<ActionEventArgs> Triggered;

        internal void Trigger()
        {
            EventHandler<ActionEventArgs> triggered = Triggered;
            if (triggered != null)
                triggered(this, new ActionEventArgs(this));
        }
    }

    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(Action action) { Action = action; }
        public Action Action { get; private set; }
    }

    public class ActionGroup : ActionsPaneItem
    {
        public ActionGroup() { Items = new ActionsPaneItemCollection(); }
        public ActionsPaneItemCollection Items { get; private set; }
    }

    /// <summary>Items of the actions pane; the console redraws the pane when they change.</summary>
    public class ActionsPaneItemCollection : List<ActionsPaneItem>
    {
        internal event EventHandler Changed;

        public new void Add(ActionsPaneItem item) { base.Add(item); OnChanged(); }
        public new void AddRange(IEnumerable<ActionsPaneItem> items) { base.AddRange(items); OnChanged(); }
        public new void Clear() { base.Clear(); OnChanged(); }

        private void OnChanged()
        {
            EventHandler changed = Changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }
    }
}
