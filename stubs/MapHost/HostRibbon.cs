// Stand-in for the mind-mapping host: the ribbon, commands and business types.
using System.Collections.Generic;
using Elnerex.MindManager.Interop;

namespace MapHost
{
    /// <summary>A ribbon tab, group or button: tabs hold groups, groups hold buttons bound to commands.</summary>
    public class RibbonItem : ribbonTab, RibbonGroup, Control
    {
        readonly object _lock;
        readonly List<RibbonItem> _siblings;
        readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonItem(object syncRoot, List<RibbonItem> siblings, string title, string uri, HostCommand command)
        {
            _lock = syncRoot;
            _siblings = siblings;
            Title = title;
            Uri = uri;
            Command = command;
        }

        public string Title { get; private set; }

        public string Uri { get; private set; }

        /// <summary>A button's command; null for tabs and groups.</summary>
        public HostCommand Command { get; private set; }

        public IList<RibbonItem> Items
        {
            get { lock (_lock) { return _items.ToArray(); } }
        }

        public RibbonGroup AddGroup(string pTitle)
        {
            return Add(new RibbonItem(_lock, _items, pTitle, null, null));
        }

        public Control AddButton(Command pCommand)
        {
            var command = (HostCommand)pCommand;
            return Add(new RibbonItem(_lock, _items, command.Caption, null, command));
        }

        RibbonItem Add(RibbonItem item)
        {
            lock (_lock) { _items.Add(item); }
            return item;
        }

        public void Delete()
        {
            lock (_lock) { _siblings.Remove(this); }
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

        /// <summary>Raises UpdateState, then Click when enabled. Returns whether it was enabled.</summary>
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

        internal HostBusinessType(HostApplication host, string uri, string iconFile)
        {
            _host = host;
            Uri = uri;
            IconFile = iconFile;
            Variations = new List<string>();
        }

        public string Uri { get; private set; }

        public string IconFile { get; private set; }

        public List<string> Variations { get; private set; }

        public event IBusinessTypeEvents_BusinessTopicAddedEventHandler BusinessTopicAdded;

        public event IBusinessTypeEvents_RefreshEventHandler Refresh;

        public void AddVariation(string pVariationUri, string pIconFileName)
        {
            // Only the variation URI is kept and the icon file name is dropped, so nothing here
            // ever shows a variation's icon, unlike the host, which displays it on topics of that
            // variation.
            lock (_host.SyncRoot) { Variations.Add(pVariationUri); }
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
