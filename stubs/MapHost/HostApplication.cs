// Stand-in for the mind-mapping host: the application object handed to the add-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Elnerex.MindManager.Interop;

namespace MapHost
{
    /// <summary>
    /// The host application. It is also its own document list, ribbon, command list and business
    /// type list. One lock (SyncRoot) guards the whole model.
    /// </summary>
    public class HostApplication : Application, Documents, Ribbon, Commands, BusinessTypes, IDisposable
    {
        public const string WebPartProgId = "Elnerex.Mm8WebPart.AddIn";
        public const string ToolsTabUri = "http://www.elnerex.com/MindManager/Ribbon/2007/ToolsTab";

        readonly object _lock = new object();
        readonly List<MapDocument> _documents = new List<MapDocument>();
        readonly List<HostRibbonTab> _tabs = new List<HostRibbonTab>();
        readonly List<HostCommand> _commands = new List<HostCommand>();
        readonly Dictionary<string, HostBusinessType> _types = new Dictionary<string, HostBusinessType>();
        readonly System.Windows.Forms.Form _window;
        readonly int _hWnd;
        MapDocument _active;
        object _connect;

        /// <summary>Needs an X display (xvfb-run) for the hidden owner window.</summary>
        public HostApplication(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            _tabs.Add(new HostRibbonTab(this, "Tools", ToolsTabUri));

            // Dialogs take this hidden window as owner: under Mono, MessageBox.Show with an
            // owner whose handle is 0 throws NullReferenceException.
            _window = new System.Windows.Forms.Form();
            _window.ShowInTaskbar = false;
            _window.Text = "MapHost";
            _hWnd = _window.Handle.ToInt32();
        }

        /// <summary>The MAPHOST_DATA environment variable, else ~/.maphost.</summary>
        public static string DefaultDataFolder()
        {
            string folder = Environment.GetEnvironmentVariable("MAPHOST_DATA");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".maphost");
            }
            return folder;
        }

        public string DataFolder { get; private set; }

        public object SyncRoot
        {
            get { return _lock; }
        }

        /// <summary>What the add-in's OnConnection returned; other add-ins would get it from here.</summary>
        public object AddIn { get; private set; }

        public IList<MapDocument> OpenMaps
        {
            get { lock (_lock) { return _documents.ToArray(); } }
        }

        public MapDocument ActiveMap
        {
            get { lock (_lock) { return _active; } }
        }

        public IList<HostRibbonTab> Tabs
        {
            get { lock (_lock) { return _tabs.ToArray(); } }
        }

        public IList<HostCommand> CommandList
        {
            get { lock (_lock) { return _commands.ToArray(); } }
        }

        public HostBusinessType FindBusinessType(string uri)
        {
            lock (_lock)
            {
                HostBusinessType type;
                return uri != null && _types.TryGetValue(uri, out type) ? type : null;
            }
        }

        public HostCommand FindCommand(string name)
        {
            foreach (HostCommand command in CommandList)
            {
                if (command.Name == name)
                {
                    return command;
                }
            }
            return null;
        }

        // ----- Add-in -----

        /// <summary>
        /// Loads the assembly, creates its public type carrying the ProgId and calls its
        /// OnConnection(application). Returns (and keeps) what that returned.
        /// </summary>
        public object LoadAddIn(string assemblyPath, string progId)
        {
            if (_connect != null)
            {
                throw new InvalidOperationException("An add-in is loaded already.");
            }
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            foreach (Type type in assembly.GetExportedTypes())
            {
                var attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                if (attribute != null && attribute.Value == progId)
                {
                    object connect = Activator.CreateInstance(type);
                    AddIn = Call(connect, "OnConnection", this);
                    _connect = connect;
                    return AddIn;
                }
            }
            throw new InvalidOperationException("No public type with ProgId " + progId + " in " + assemblyPath);
        }

        /// <summary>Calls OnDisconnection and forgets the add-in; does nothing when none is loaded.</summary>
        public void UnloadAddIn()
        {
            object connect = _connect;
            _connect = null;
            AddIn = null;
            if (connect != null)
            {
                Call(connect, "OnDisconnection");
            }
        }

        static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public void Dispose()
        {
            _window.Dispose();
        }

        // ----- Maps -----

        /// <summary>A new map; a visible one becomes the active map, its central topic selected.</summary>
        public MapDocument NewMap(bool visible)
        {
            return AddMap(new MapDocument(this, visible, null));
        }

        public MapDocument OpenMap(string fileName, bool visible)
        {
            var map = new MapDocument(this, visible, MapDocument.ReadTopicElement(fileName));
            map.SetFileName(fileName);
            return AddMap(map);
        }

        MapDocument AddMap(MapDocument map)
        {
            lock (_lock)
            {
                _documents.Add(map);
                if (map.IsVisible)
                {
                    _active = map;
                }
            }
            return map;
        }

        internal void CloseMap(MapDocument map)
        {
            lock (_lock)
            {
                _documents.Remove(map);
                map.MarkClosed();
                if (_active == map)
                {
                    _active = _documents.FindLast(d => d.IsVisible);
                }
            }
        }

        internal void Remove(HostRibbonTab tab)
        {
            lock (_lock) { _tabs.Remove(tab); }
        }

        internal void Remove(HostCommand command)
        {
            lock (_lock) { _commands.Remove(command); }
        }

        internal void Remove(HostBusinessType type)
        {
            lock (_lock)
            {
                if (FindBusinessType(type.Uri) == type)
                {
                    _types.Remove(type.Uri);
                }
            }
        }

        // ----- Application -----

        public Documents AllDocuments
        {
            get { return this; }
        }

        public Document ActiveDocument
        {
            get { return ActiveMap; }
        }

        public int hWnd
        {
            get { return _hWnd; }
        }

        Ribbon Application.Ribbon
        {
            get { return this; }
        }

        Commands Application.Commands
        {
            get { return this; }
        }

        BusinessTypes Application.BusinessTypes
        {
            get { return this; }
        }

        /// <summary>A folder under the data folder, created on demand.</summary>
        public string GetPath(MmDirectory directory)
        {
            string name = directory.ToString();
            if (directory == MmDirectory.mmDirectoryMapParts)
            {
                name = "Map Parts";
            }
            else if (directory == MmDirectory.mmDirectoryLocal)
            {
                name = "Local";
            }
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public void ShowHelp(int helpId)
        {
            Console.WriteLine("(host) help topic " + helpId + " requested");
        }

        // ----- Documents, Ribbon, Commands, BusinessTypes -----

        Document IDocuments.Add(bool Visible)
        {
            return NewMap(Visible);
        }

        Document IDocuments.Open(string pFileName, string pPassword, bool Visible)
        {
            return OpenMap(pFileName, Visible);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return OpenMaps.GetEnumerator();
        }

        /// <summary>The tab with that URI, or null.</summary>
        public ribbonTab FindTab(string pUri)
        {
            foreach (HostRibbonTab tab in Tabs)
            {
                if (tab.Uri == pUri)
                {
                    return tab;
                }
            }
            return null;
        }

        public ribbonTab AddTab(string pTitle, string pUri)
        {
            var tab = new HostRibbonTab(this, pTitle, pUri);
            lock (_lock) { _tabs.Add(tab); }
            return tab;
        }

        Command Commands.Add(string pAddInName, string pCommandName)
        {
            var command = new HostCommand(this, pAddInName, pCommandName);
            lock (_lock) { _commands.Add(command); }
            return command;
        }

        /// <summary>Registers a type; a URI registered already gives the registered type.</summary>
        BusinessType BusinessTypes.Add(string pUri, string pIconFileName)
        {
            lock (_lock)
            {
                HostBusinessType type = FindBusinessType(pUri);
                if (type == null)
                {
                    type = new HostBusinessType(this, pUri, pIconFileName);
                    _types.Add(pUri, type);
                }
                return type;
            }
        }
    }
}
