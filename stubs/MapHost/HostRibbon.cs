// Stand-in for the mind-mapping host: ribbon tabs, groups, buttons, commands and business types.
using System.Collections.Generic;
using Elnerex.MindManager.Interop;

namespace MapHost
{
    public class HostRibbonTab : ribbonTab
    {
        readonly HostApplication _host;
        readonly List<HostRibbonGroup> _groups = new List<HostRibbonGroup>();

        internal HostRibbonTab(HostApplication host, string title, string uri)
        {
            _host = host;
            Title = title;
            Uri = uri;
        }

        public string Title { get; private set; }

        public string Uri { get; private set; }

        public IList<HostRibbonGroup> Groups
        {
            get { lock (_host.SyncRoot) { return _groups.ToArray(); } }
        }

        public RibbonGroup AddGroup(string pTitle)
        {
            var group = new HostRibbonGroup(this, pTitle);
            lock (_host.SyncRoot) { _groups.Add(group); }
            return group;
        }

        public void Delete()
        {
            _host.Remove(this);
        }

        internal void Remove(HostRibbonGroup group)
        {
            lock (_host.SyncRoot) { _groups.Remove(group); }
        }

        internal object SyncRoot
        {
            get { return _host.SyncRoot; }
        }
    }

    public class HostRibbonGroup : RibbonGroup
    {
        readonly HostRibbonTab _tab;
        readonly List<HostButton> _buttons = new List<HostButton>();

        internal HostRibbonGroup(HostRibbonTab tab, string title)
        {
            _tab = tab;
            Title = title;
        }

        public string Title { get; private set; }

        public IList<HostButton> Buttons
        {
            get { lock (_tab.SyncRoot) { return _buttons.ToArray(); } }
        }

        public Control AddButton(Command pCommand)
        {
            var button = new HostButton(this, (HostCommand)pCommand);
            lock (_tab.SyncRoot) { _buttons.Add(button); }
            return button;
        }

        public void Delete()
        {
            _tab.Remove(this);
        }

        internal void Remove(HostButton button)
        {
            lock (_tab.SyncRoot) { _buttons.Remove(button); }
        }
    }

    /// <summary>A ribbon button bound to a command.</summary>
    public class HostButton : Control
    {
        readonly HostRibbonGroup _group;

        internal HostButton(HostRibbonGroup group, HostCommand command)
        {
            _group = group;
            Command = command;
        }

        public HostCommand Command { get; private set; }

        public void Delete()
        {
            _group.Remove(this);
        }
    }

    public class HostCommand : Command
    {
        readonly HostApplication _host;

        internal HostCommand(HostApplication host, string addInName, string name)
        {
            _host = host;
            AddInName = addInName;
            Name = name;
            Caption = name;
            ToolTip = "";
        }

        public string AddInName { get; private set; }

        public string Name { get; private set; }

        public string Caption { get; set; }

        public string ToolTip { get; set; }

        public event ICommandEvents_ClickEventHandler Click;

        public event ICommandEvents_UpdateStateEventHandler UpdateState;

        public void Delete()
        {
            _host.Remove(this);
        }

        /// <summary>Raises UpdateState, then Click when enabled. Returns whether it clicked.</summary>
        public bool Invoke()
        {
            bool enabled = true;
            bool isChecked = false;
            ICommandEvents_UpdateStateEventHandler update = UpdateState;
            if (update != null)
            {
                update(ref enabled, ref isChecked);
            }
            ICommandEvents_ClickEventHandler click = Click;
            if (enabled && click != null)
            {
                click();
            }
            return enabled;
        }
    }

    public class HostBusinessType : BusinessType
    {
        readonly HostApplication _host;
        readonly List<string> _variations = new List<string>();

        internal HostBusinessType(HostApplication host, string uri, string iconFile)
        {
            _host = host;
            Uri = uri;
            IconFile = iconFile;
        }

        public string Uri { get; private set; }

        public string IconFile { get; private set; }

        public IList<string> Variations
        {
            get { lock (_host.SyncRoot) { return _variations.ToArray(); } }
        }

        public event IBusinessTypeEvents_BusinessTopicAddedEventHandler BusinessTopicAdded;

        public event IBusinessTypeEvents_RefreshEventHandler Refresh;

        public void AddVariation(string pVariationUri, string pIconFileName)
        {
            lock (_host.SyncRoot) { _variations.Add(pVariationUri); }
        }

        public void Delete()
        {
            _host.Remove(this);
        }

        public void RaiseTopicAdded(MapDocument document, MapTopic topic)
        {
            IBusinessTypeEvents_BusinessTopicAddedEventHandler handler = BusinessTopicAdded;
            if (handler != null)
            {
                handler(document, topic);
            }
        }

        /// <summary>The host's refresh of a topic of this type.</summary>
        public void RaiseRefresh(MapDocument document, MapTopic topic)
        {
            IBusinessTypeEvents_RefreshEventHandler handler = Refresh;
            if (handler != null)
            {
                handler(document, topic);
            }
        }
    }
}
