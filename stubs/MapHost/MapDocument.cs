// Stand-in for the mind-mapping host: a map (document), its selection and its transactions.
using System;
using System.IO;
using System.Xml.Linq;
using Elnerex.MindManager.Interop;

namespace MapHost
{
    /// <summary>
    /// A map with one central topic. It is also its own selection. A map file (.mmmp) is the
    /// central topic's Xml inside a MapHostMap root element.
    /// </summary>
    public class MapDocument : Document, Selection
    {
        const string RootName = "MapHostMap";

        readonly HostApplication _host;
        readonly MapTopic _central;
        MapTopic _selected;
        bool _open = true;

        internal MapDocument(HostApplication host, bool visible, XElement centralTopic)
        {
            _host = host;
            IsVisible = visible;
            _central = new MapTopic(this, null);
            if (centralTopic == null)
            {
                _central.Text = "Central Topic";
                _central.ResetDirty();
            }
            else
            {
                lock (host.SyncRoot)
                {
                    _central.ReadElement(centralTopic);
                }
            }
            _selected = _central;
        }

        public HostApplication Host
        {
            get { return _host; }
        }

        public bool IsVisible { get; private set; }

        /// <summary>The file the map was loaded from or saved as; null for a new map.</summary>
        public string FileName { get; internal set; }

        public MapTopic CentralTopic
        {
            get { return _central; }
        }

        public MapTopic SelectedTopic
        {
            get { lock (_host.SyncRoot) { return _selected; } }
            set
            {
                if (value == null || value.Document != this)
                {
                    throw new ArgumentException("The topic is not in this map.");
                }
                lock (_host.SyncRoot) { _selected = value; }
            }
        }

        /// <summary>
        /// Inserts the map part saved in a file under a topic and selects it, then raises
        /// BusinessTopicAdded for each inserted topic whose type is registered.
        /// </summary>
        public MapTopic InsertMapPart(string fileName, MapTopic parent)
        {
            if (parent.Document != this)
            {
                throw new ArgumentException("The topic is not in this map.");
            }
            MapTopic inserted = parent.AppendFromElement(ReadTopicElement(fileName));
            SelectedTopic = inserted;
            foreach (MapTopic topic in inserted.SelfAndDescendants())
            {
                HostBusinessType type = _host.FindBusinessType(topic.BusinessTypeUri);
                if (type != null)
                {
                    type.RaiseTopicAdded(this, topic);
                }
            }
            return inserted;
        }

        internal static XElement ReadTopicElement(string fileName)
        {
            XElement root = XElement.Load(fileName);
            XElement topic = root.Element(MapTopic.Ap + "Topic");
            if (root.Name != RootName || topic == null)
            {
                throw new InvalidDataException("Not a map file: " + fileName);
            }
            return topic;
        }

        void Write(string fileName)
        {
            var root = new XElement(RootName, XElement.Parse(_central.Xml));
            root.Save(fileName);
        }

        internal void MarkClosed()
        {
            _open = false;
        }

        // ----- Document -----

        public bool IsValid
        {
            get { lock (_host.SyncRoot) { return _open; } }
        }

        public bool IsReadOnly
        {
            // This stub always reports false, whatever the map or file, while the host reports
            // true for a map opened read-only.
            get { return false; }
        }

        public bool IsEditable
        {
            get { return IsValid; }
        }

        public Selection Selection
        {
            get { return this; }
        }

        public Topic PrimaryTopic
        {
            get { return SelectedTopic; }
        }

        public void Close()
        {
            _host.CloseMap(this);
        }

        public void Save()
        {
            if (FileName == null)
            {
                throw new InvalidOperationException("The map has no file yet: use SaveAs.");
            }
            Write(FileName);
        }

        public void SaveAs(string pFileName, bool saveAsCopy = false)
        {
            Write(pFileName);
            if (!saveAsCopy)
            {
                FileName = pFileName;
            }
        }

        public Transaction NewTransaction(string pUndoCaption)
        {
            // The undo caption is ignored and no undo step is recorded, unlike the host, which
            // shows the caption as the name of the transaction's undo entry.
            return new MapTransaction(this);
        }

        public Topic VisibleCentralTopic
        {
            get { return _central; }
            set { throw new NotSupportedException("The stand-in host does not change a map's central topic."); }
        }
    }

    /// <summary>Start runs the Execute handlers on the calling thread, with the map.</summary>
    public class MapTransaction : Transaction
    {
        readonly MapDocument _document;

        public MapTransaction(MapDocument document)
        {
            _document = document;
        }

        public event ITransactionEvents_ExecuteEventHandler Execute;

        public void Start()
        {
            ITransactionEvents_ExecuteEventHandler handler = Execute;
            if (handler != null)
            {
                handler(_document);
            }
        }
    }
}
