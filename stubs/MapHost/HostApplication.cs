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
    /// The application; also its own document list, ribbon, command list and business type list.
    /// One lock (SyncRoot) guards the whole model.
    /// </summary>
    public class HostApplication : Application, Documents, Ribbon, Commands, BusinessTypes, IDisposable
    {
        public const string WebPartProgId = "Elnerex.Mm8WebPart.AddIn";
        public const string ToolsTabUri = "http://www.elnerex.com/MindManager/Ribbon/2007/ToolsTab";

        readonly object _lock = new object();
        readonly List<MapDocument> _documents = new List<MapDocument>();
        readonly List<RibbonItem> _tabs = new List<RibbonItem>();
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
            AddTab("Tools", ToolsTabUri);

            // hWnd is this hidden window's: under Mono, MessageBox.Show with an owner of handle 0
            // throws NullReferenceException.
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

        /// <summary>What the add-in's OnConnection returned (what other add-ins would get).</summary>
        public object AddIn { get; private set; }

        public IList<MapDocument> OpenMaps
        {
            get { lock (_lock) { return _documents.ToArray(); } }
        }

        public MapDocument ActiveMap
        {
            get { lock (_lock) { return _active; } }
        }

        public IList<RibbonItem> Tabs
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

        // ----- Add-in -----

        /// <summary>
        /// Creates the assembly's public type that has the ProgId, calls its OnConnection with
        /// this application and returns (and keeps) what that returned.
        /// </summary>
        public object LoadAddIn(string assemblyPath, string progId)
        {
            if (_connect != null)
            {
                throw new InvalidOperationException("An add-in is loaded already.");
            }
            if (!File.Exists(assemblyPath))
            {
                throw new FileNotFoundException("No add-in assembly at " + assemblyPath, assemblyPath);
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

        /// <summary>A visible map becomes the active map.</summary>
        public MapDocument NewMap(bool visible)
        {
            return AddMap(new MapDocument(this, visible, null));
        }

        public MapDocument OpenMap(string fileName, bool visible)
        {
            var map = new MapDocument(this, visible, MapDocument.ReadTopicElement(fileName));
            map.FileName = fileName;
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

        public string GetPath(MmDirectory directory)
        {
            string name = directory == MmDirectory.mmDirectoryMapParts ? "Map Parts" : directory == MmDirectory.mmDirectoryLocal ? "Local" : directory.ToString();
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public void ShowHelp(int helpId)
        {
            // This stub only prints the help id to the console and returns. The host instead opens
            // its help at that topic.
            Console.WriteLine("(host) help topic " + helpId + " requested");
        }

        // ----- Documents, Ribbon, Commands, BusinessTypes -----

        Document IDocuments.Add(bool Visible)
        {
            return NewMap(Visible);
        }

        Document IDocuments.Open(string pFileName, string pPassword, bool Visible)
        {
            // The password argument is ignored in this stub, so every map file opens the same way
            // with or without one, unlike the host, which uses it to open a password-protected
            // map.
            return OpenMap(pFileName, Visible);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return OpenMaps.GetEnumerator();
        }

        public ribbonTab FindTab(string pUri)
        {
            foreach (RibbonItem tab in Tabs)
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
            var tab = new RibbonItem(_lock, _tabs, pTitle, pUri, null);
            lock (_lock) { _tabs.Add(tab); }
            return tab;
        }

        Command Commands.Add(string pAddInName, string pCommandName)
        {
            var command = new HostCommand(this, pAddInName, pCommandName);
            lock (_lock) { _commands.Add(command); }
            return command;
        }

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
