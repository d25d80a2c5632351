// Stand-in for the mind-mapping host: a topic of a map, with the parts of a topic the add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Elnerex.MindManager.Interop;

namespace MapHost
{
    /// <summary>
    /// A topic; also its own business topic, fill color, data container, custom properties,
    /// layout, notes and title. Members take the application's lock, but raise no event in it.
    /// </summary>
    public class MapTopic : Topic, BusinessTopic, Color, DataContainer, CustomProperties, SubTopicsLayout, Notes, TopicTitle
    {
        public static readonly XNamespace Ap = "http://schemas.elnerex.com/MindManager/Application/2003";
        public static readonly XNamespace Cor = "http://schemas.elnerex.com/MindManager/Core/2003";
        /// <summary>The stand-in's own namespace, for what else a topic keeps.</summary>
        public static readonly XNamespace Mh = "urn:maphost:topic";

        readonly MapDocument _document;
        readonly object _lock;
        readonly string _guid = System.Guid.NewGuid().ToString();
        readonly MapTopic _parent;
        bool _deleted;
        List<MapTopic> _children = new List<MapTopic>();
        readonly Dictionary<string, Dictionary<string, string>> _attributes = new Dictionary<string, Dictionary<string, string>>();
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        string _text = "";
        bool _dirty;
        string _typeUri = "";
        string _variationUri = "";
        string _notes = "";
        string _imageFile = "";
        int? _fill;
        bool _dataVisible = true;
        MmTopicGrowthDirection _growth = MmTopicGrowthDirection.mmTopicGrowthDirectionAutomatic;
        MmFloatingTopicGrowthDirection _floatingGrowth = MmFloatingTopicGrowthDirection.mmFloatingTopicGrowthDirectionMap;

        internal MapTopic(MapDocument document, MapTopic parent)
        {
            _document = document;
            _parent = parent;
            _lock = document.Host.SyncRoot;
        }

        public MapTopic Parent
        {
            get { return _parent; }
        }

        public IList<MapTopic> Children
        {
            get { lock (_lock) { return _children.ToArray(); } }
        }

        public bool IsDirty
        {
            get { lock (_lock) { return _dirty; } }
        }

        public IDictionary<string, object> Properties
        {
            get { lock (_lock) { return new Dictionary<string, object>(_properties); } }
        }

        /// <summary>This topic and all below it, parents first.</summary>
        public IList<MapTopic> SelfAndDescendants()
        {
            var result = new List<MapTopic> { this };
            foreach (MapTopic child in Children)
            {
                result.AddRange(child.SelfAndDescendants());
            }
            return result;
        }

        // ----- Topic -----

        public bool IsValid
        {
            get { lock (_lock) { return !_deleted && _document.IsValid && (_parent == null || _parent.IsValid); } }
        }

        public string Xml
        {
            get
            {
                lock (_lock)
                {
                    return ToElement(true).ToString(SaveOptions.DisableFormatting);
                }
            }
            set
            {
                XElement element = ParseTopic(value);
                lock (_lock)
                {
                    CheckValid();
                    ReadElement(element);
                }
            }
        }

        /// <summary>Setting the text marks the topic dirty, as a user's edit does.</summary>
        public string Text
        {
            get { lock (_lock) { return _text; } }
            set
            {
                lock (_lock)
                {
                    CheckValid();
                    _text = value ?? "";
                    _dirty = true;
                }
            }
        }

        public string Guid
        {
            get { return _guid; }
        }

        public Document Document
        {
            get { return _document; }
        }

        public BusinessTopic BusinessTopic
        {
            get { return this; }
        }

        public Color FillColor
        {
            get { return this; }
        }

        public DataContainer DataContainer
        {
            get { return this; }
        }

        public SubTopicsLayout SubTopicsLayout
        {
            get { return this; }
        }

        /// <summary>A snapshot: deleting topics while enumerating it is safe.</summary>
        public Topics AllSubTopics
        {
            get { return new TopicList(Children); }
        }

        public Notes Notes
        {
            get { return this; }
        }

        public TopicTitle Title
        {
            get { return this; }
        }

        public CustomAttributes GetAttributes(string pUri)
        {
            return new AttributeSet(this, pUri ?? "");
        }

        public void CreateImage(string pFileName)
        {
            // This stub keeps only the file name and never reads the file, unlike the real host,
            // which loads the picture into the topic.
            lock (_lock) { _imageFile = pFileName ?? ""; }
        }

        public Topic AddSubTopic(string pText)
        {
            lock (_lock)
            {
                CheckValid();
                var child = new MapTopic(_document, this);
                _children.Add(child);
                child.Text = pText;
                return child;
            }
        }

        public void ResetDirty()
        {
            lock (_lock) { _dirty = false; }
        }

        public void Delete()
        {
            lock (_lock)
            {
                CheckValid();
                if (_parent == null)
                {
                    throw new InvalidOperationException("The central topic can't be deleted.");
                }
                _parent._children.Remove(this);
                _deleted = true;
            }
        }

        // ----- BusinessTopic -----

        /// <summary>Assigning a registered type raises its BusinessTopicAdded, every time.</summary>
        public string BusinessTypeUri
        {
            get { lock (_lock) { return _typeUri; } }
            set
            {
                HostBusinessType type;
                lock (_lock)
                {
                    _typeUri = value ?? "";
                    type = _document.Host.FindBusinessType(_typeUri);
                }
                if (type != null)
                {
                    type.RaiseTopicAdded(_document, this);
                }
            }
        }

        public string BusinessTypeVariationUri
        {
            get { lock (_lock) { return _variationUri; } }
            set { lock (_lock) { _variationUri = value ?? ""; } }
        }

        // ----- Color, DataContainer, CustomProperties, SubTopicsLayout, Notes -----

        public void SetARGB(int alpha, int red, int green, int blue)
        {
            lock (_lock) { _fill = (alpha & 255) << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255); }
        }

        public bool Visible
        {
            get { lock (_lock) { return _dataVisible; } }
            set { lock (_lock) { _dataVisible = value; } }
        }

        public CustomProperties CustomProperties
        {
            get { return this; }
        }

        /// <summary>A missing property gives "" (never null).</summary>
        public object GetCustomPropertyValue(string pName)
        {
            lock (_lock)
            {
                object value;
                return _properties.TryGetValue(pName, out value) ? value : "";
            }
        }

        public void SetCustomPropertyValue(string pName, object value)
        {
            lock (_lock)
            {
                if (value == null)
                {
                    _properties.Remove(pName);
                }
                else
                {
                    _properties[pName] = value;
                }
            }
        }

        public MmTopicGrowthDirection TopicGrowthDirection
        {
            get { lock (_lock) { return _growth; } }
            set { lock (_lock) { _growth = value; } }
        }

        public MmFloatingTopicGrowthDirection FloatingTopicGrowthDirection
        {
            get { lock (_lock) { return _floatingGrowth; } }
            set { lock (_lock) { _floatingGrowth = value; } }
        }

        public string TextXHTML
        {
            get { lock (_lock) { return _notes; } }
            set { lock (_lock) { _notes = value ?? ""; } }
        }

        // ----- XML -----

        void CheckValid()
        {
            if (!IsValid)
            {
                throw new InvalidOperationException("The topic was deleted or its map was closed.");
            }
        }

        XElement ToElement(bool declareNamespaces)
        {
            var e = new XElement(Ap + "Topic");
            if (declareNamespaces)
            {
                e.Add(new XAttribute(XNamespace.Xmlns + "ap", Ap), new XAttribute(XNamespace.Xmlns + "cor", Cor), new XAttribute(XNamespace.Xmlns + "mh", Mh));
            }
            if (_dirty)
            {
                e.Add(new XAttribute("Dirty", "1"));
            }
            AddIfSet(e, "Type", _typeUri);
            AddIfSet(e, "Variation", _variationUri);
            AddIfSet(e, "Image", _imageFile);
            AddIfSet(e, "Fill", _fill.HasValue ? _fill.Value.ToString("X8") : "");
            AddIfSet(e, "DataVisible", _dataVisible ? "" : "0");
            AddIfSet(e, "Growth", _growth == MmTopicGrowthDirection.mmTopicGrowthDirectionAutomatic ? "" : ((int)_growth).ToString());
            AddIfSet(e, "FloatingGrowth", _floatingGrowth == MmFloatingTopicGrowthDirection.mmFloatingTopicGrowthDirectionMap ? "" : ((int)_floatingGrowth).ToString());
            foreach (KeyValuePair<string, Dictionary<string, string>> set in _attributes)
            {
                XNamespace ns = set.Key;
                var custom = new XElement(Cor + "Custom", new XAttribute("Uri", set.Key));
                if (set.Key.Length > 0)
                {
                    custom.Add(new XAttribute(XNamespace.Xmlns + "x", set.Key));
                }
                foreach (KeyValuePair<string, string> pair in set.Value)
                {
                    custom.Add(new XAttribute(ns + XmlConvert.EncodeLocalName(pair.Key), pair.Value));
                }
                e.Add(custom);
            }
            e.Add(new XElement(Ap + "Text", new XAttribute("PlainText", _text)));
            if (_notes.Length > 0)
            {
                e.Add(new XElement(Mh + "Notes", _notes));
            }
            foreach (KeyValuePair<string, object> pair in _properties)
            {
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                e.Add(new XElement(Mh + "Property", new XAttribute("Name", pair.Key), new XAttribute("Type", Convert.GetTypeCode(pair.Value)), new XAttribute("Value", text)));
            }
            if (_children.Count > 0)
            {
                var subTopics = new XElement(Ap + "SubTopics");
                foreach (MapTopic child in _children)
                {
                    subTopics.Add(child.ToElement(false));
                }
                e.Add(subTopics);
            }
            return e;
        }

        static void AddIfSet(XElement e, string name, string value)
        {
            if (value.Length > 0)
            {
                e.Add(new XAttribute(Mh + name, value));
            }
        }

        /// <summary>Replaces everything but the Guid and the place in the parent; children get new Guids.</summary>
        internal void ReadElement(XElement e)
        {
            int dirty;
            _dirty = int.TryParse((string)e.Attribute("Dirty"), out dirty) && dirty > 0;
            _typeUri = (string)e.Attribute(Mh + "Type") ?? "";
            _variationUri = (string)e.Attribute(Mh + "Variation") ?? "";
            _imageFile = (string)e.Attribute(Mh + "Image") ?? "";
            string fill = (string)e.Attribute(Mh + "Fill");
            _fill = fill == null ? (int?)null : int.Parse(fill, NumberStyles.HexNumber);
            _dataVisible = (string)e.Attribute(Mh + "DataVisible") != "0";
            _growth = (MmTopicGrowthDirection)((int?)e.Attribute(Mh + "Growth") ?? (int)MmTopicGrowthDirection.mmTopicGrowthDirectionAutomatic);
            _floatingGrowth = (MmFloatingTopicGrowthDirection)((int?)e.Attribute(Mh + "FloatingGrowth") ?? (int)MmFloatingTopicGrowthDirection.mmFloatingTopicGrowthDirectionMap);

            _attributes.Clear();
            foreach (XElement custom in e.Elements(Cor + "Custom"))
            {
                string uri = (string)custom.Attribute("Uri") ?? "";
                Dictionary<string, string> set = AttributesOf(uri, true);
                foreach (XAttribute a in custom.Attributes())
                {
                    bool own = uri.Length > 0 || (a.Name.LocalName != "Uri" && a.Name.LocalName != "Index");
                    if (!a.IsNamespaceDeclaration && a.Name.NamespaceName == uri && own)
                    {
                        set[XmlConvert.DecodeName(a.Name.LocalName)] = a.Value;
                    }
                }
            }

            XElement text = e.Element(Ap + "Text");
            _text = text == null ? "" : (string)text.Attribute("PlainText") ?? "";
            _notes = (string)e.Element(Mh + "Notes") ?? "";

            _properties.Clear();
            foreach (XElement property in e.Elements(Mh + "Property"))
            {
                var type = (TypeCode)Enum.Parse(typeof(TypeCode), (string)property.Attribute("Type"));
                _properties[(string)property.Attribute("Name")] = Convert.ChangeType((string)property.Attribute("Value"), type, CultureInfo.InvariantCulture);
            }

            foreach (MapTopic old in _children)
            {
                old._deleted = true;
            }
            _children = new List<MapTopic>();
            XElement subTopics = e.Element(Ap + "SubTopics");
            if (subTopics != null)
            {
                foreach (XElement childElement in subTopics.Elements(Ap + "Topic"))
                {
                    var child = new MapTopic(_document, this);
                    child.ReadElement(childElement);
                    _children.Add(child);
                }
            }
        }

        /// <summary>Parses one ap:Topic element; the ap and cor prefixes may be left undeclared.</summary>
        internal static XElement ParseTopic(string xml)
        {
            var names = new XmlNamespaceManager(new NameTable());
            names.AddNamespace("ap", Ap.NamespaceName);
            names.AddNamespace("cor", Cor.NamespaceName);
            var context = new XmlParserContext(null, names, null, XmlSpace.None);
            using (XmlReader reader = XmlReader.Create(new StringReader(xml ?? ""), null, context))
            {
                XElement e = XElement.Load(reader);
                if (e.Name != Ap + "Topic")
                {
                    throw new ArgumentException("The XML is not an ap:Topic element: " + e.Name);
                }
                return e;
            }
        }

        /// <summary>Adds a child read from a map part's topic; the caller raises the events.</summary>
        internal MapTopic AppendFromElement(XElement e)
        {
            lock (_lock)
            {
                CheckValid();
                var child = new MapTopic(_document, this);
                child.ReadElement(e);
                _children.Add(child);
                return child;
            }
        }

        Dictionary<string, string> AttributesOf(string uri, bool create)
        {
            Dictionary<string, string> set;
            if (!_attributes.TryGetValue(uri, out set) && create)
            {
                set = new Dictionary<string, string>();
                _attributes.Add(uri, set);
            }
            return set;
        }

        /// <summary>One topic's custom attributes under one URI.</summary>
        class AttributeSet : CustomAttributes
        {
            readonly MapTopic _topic;
            readonly string _uri;

            public AttributeSet(MapTopic topic, string uri)
            {
                _topic = topic;
                _uri = uri;
            }

            public void SetAttributeValue(string pName, string pValue)
            {
                if (string.IsNullOrEmpty(pName))
                {
                    throw new ArgumentException("An attribute needs a name.");
                }
                lock (_topic._lock)
                {
                    _topic.AttributesOf(_uri, true)[pName] = pValue ?? "";
                }
            }

            public string GetAttributeValue(string pName)
            {
                lock (_topic._lock)
                {
                    Dictionary<string, string> set = _topic.AttributesOf(_uri, false);
                    string value;
                    return set != null && set.TryGetValue(pName, out value) ? value : "";
                }
            }

            public bool HasAttribute(string pName)
            {
                lock (_topic._lock)
                {
                    Dictionary<string, string> set = _topic.AttributesOf(_uri, false);
                    return set != null && set.ContainsKey(pName);
                }
            }
        }

        class TopicList : Topics
        {
            readonly IList<MapTopic> _items;

            public TopicList(IList<MapTopic> items)
            {
                _items = items;
            }

            public int Count
            {
                get { return _items.Count; }
            }

            public IEnumerator GetEnumerator()
            {
                return _items.GetEnumerator();
            }
        }
    }
}
