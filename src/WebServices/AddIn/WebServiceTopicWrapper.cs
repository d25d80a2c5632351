/*
 * Binds one mind-map topic to a web-service template and keeps the topic's result subtopics in
 * step with what the service returns. The template comes from the caller, or from the repository
 * by the topic's business type URI, or else from the topic itself. Refreshes run either inline or
 * on a background thread. A static registry maps each topic's Guid to the hash of its XML, so a
 * second request for unchanged content is skipped and a finished job clears only its own entry.
 * Merging parses the returned subtopics XML, deletes stale or unedited result subtopics, and adds
 * new ones up to the returned count. User-created subtopics are not counted as old results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using WebServices.AddIn.Scripting;
using System.Text.RegularExpressions;
using Elnerex;
namespace WebServices.AddIn
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class WebServiceTopicWrapper : ITopicWrapper
    {
        const string NoMatchesFoundResourceKey = "NoMatchesFound";
        const string MergeSubTopicsTransactionTitle = "Insert Web Parts Sub Topics";
        const string AP_NAMESPACE = "http://schemas.elnerex.com/MindManager/Application/2003";
        const string AP_PREFIX = "ap";
        const string DirtyAttributeName = "Dirty";
        const string WPASRI_PREFIX = "wpasri";
        const string WPASRI_NAMESPACE = "http://webparts-addin/search/result/id/";
        const string COR_PREFIX = "cor";
        const string COR_NAMESPACE = "http://schemas.elnerex.com/MindManager/Core/2003";
        /// <summary>
        /// Relative XPath that picks the wpasri:value attribute of the cor:Custom child whose Uri
        /// equals the wpasri namespace. It is evaluated against a topic element, so the namespace
        /// manager must map the cor and wpasri prefixes; both callers register them.
        /// </summary>
        const string ResultIdCustomAttributeXPathKey = "cor:Custom[@Uri='http://webparts-addin/search/result/id/']/@wpasri:value";
        /// <summary>
        /// Format template for a subtopics document holding a single topic; {0} fills its
        /// PlainText. Its cor:Custom element matches ResultIdCustomAttributeXPathKey, so a merge
        /// treats this placeholder like any other result, with its own fixed result id.
        /// </summary>
        const string EmptySubTopicsXml = @"<ap:SubTopics xmlns:ap=""http://schemas.elnerex.com/MindManager/Application/2003"" xmlns:cor=""http://schemas.elnerex.com/MindManager/Core/2003"" xmlns:ys=""urn:yahoo:srch"">
  <ap:Topic>
    <cor:Custom Index=""0"" Uri=""http://webparts-addin/search/result/id/"" wpasri:value=""http://no/matches/found/"" xmlns:wpasri=""http://webparts-addin/search/result/id/"" />
    <ap:Text PlainText=""{0}"">
      <ap:Font />
    </ap:Text>
  </ap:Topic>
</ap:SubTopics>
";
        const string HtmlNotesPropertyName = "HtmlNotes";

        /// <summary>
        /// Shared by all wrappers: maps a topic Guid to the hash registered with that topic's
        /// latest refresh. Every access locks the dictionary itself.
        /// </summary>
        private static Dictionary<string, string> _refreshingTopics = new Dictionary<string, string>();
        /// <summary>
        /// Holds each thread started by StartRefresh, so WaitAllRefreshFinished can join them.
        /// Every access locks the list.
        /// </summary>
        private static List<Thread> _refreshThreads = new List<Thread>();

        private readonly WebServiceTemplate _template;
        private readonly Elnerex.MindManager.Interop.Topic _topic;

        /// <summary>
        /// Subtopics XML that transaction_Execute passes to LoadSubTopics.
        /// </summary>
        private string _subTopicsXml;

        /// <summary>
        /// Per-wrapper key/value store. MergeNewSubTopics reads note text from a bag under keys
        /// built by MakeBagKey.
        /// </summary>
        private Dictionary<string, string> _propertyBag = new Dictionary<string, string>();

        /// <summary>
        /// Uses the given template as it is, with no repository lookup.
        /// </summary>
        public WebServiceTopicWrapper(Elnerex.MindManager.Interop.Topic topic, WebServiceTemplate template)
        {
            _topic = topic;
            _template = template;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Int is included to provide more meaningful feedback in case of errors.")]
        public WebServiceTopicWrapper(Elnerex.MindManager.Interop.Topic topic)
        {
            _topic = topic;
            // Reads the business type URI and then releases the BusinessTopic COM wrapper at once,
            // so no reference to it is held past the constructor.
            var businessTopic = topic.BusinessTopic;
            var businessTypeUri = businessTopic.BusinessTypeUri;
            Utility.Release(businessTopic);

            _template = TemplateRepository.Instance.GetTemplate(businessTypeUri);

            // Falls back to reading the template from the topic when the repository has no
            // template for the URI. If neither source yields one, construction fails with an
            // exception.
            if (_template == null)
                _template = TemplateHelper.GetTemplateFromTopic(topic);

            if (_template == null)
                throw new NullReferenceException();
        }

        public string GetTopicId()
        {
            // The same Guid keys this topic's entry in _refreshingTopics.
            return _topic.Guid;
        }

        /// <summary>
        /// Registers a refresh for the topic. It returns true when the topic has no entry, or when
        /// its entry holds a different hash, which is then replaced. It returns false when the same
        /// hash is already registered. For example, two StartRefresh calls on an unchanged topic
        /// give the same hash, so the second call starts no thread.
        /// </summary>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "_refreshingTopics is private, and its lock is safe.")]
        static bool RegTopicRefresh(Elnerex.MindManager.Interop.Topic topic, string topicHash)
        {
            lock (_refreshingTopics)
            {
                if (_refreshingTopics.ContainsKey(topic.Guid))
                {
                    if (!_refreshingTopics[topic.Guid].Equals(topicHash))
                    {
                        _refreshingTopics[topic.Guid] = topicHash;
                        return true;
                    }
                    return false;
                }

                _refreshingTopics.Add(topic.Guid, topicHash);
                return true;
            }
        }

        /// <summary>
        /// Removes the topic's entry only while it still holds this caller's hash, so a job that
        /// finishes late cannot erase the registration of a newer refresh. An invalid topic is left
        /// untouched.
        /// </summary>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "_refreshingTopics is private, and its lock is safe.")]
        static void UnregRefreshTopic(Elnerex.MindManager.Interop.Topic topic, string topicHash)
        {
            lock (_refreshingTopics)
            {
                if (!topic.IsValid)
                {
                    return;
                }

                if (_refreshingTopics.ContainsKey(topic.Guid)
                    && _refreshingTopics[topic.Guid].Equals(topicHash))
                    _refreshingTopics.Remove(topic.Guid);
            }
        }

        /// <summary>
        /// Returns true only while the topic is valid and its entry still holds oldTopicHash. This
        /// means no later refresh has re-registered the topic with another hash since the caller's
        /// refresh was registered.
        /// </summary>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "_refreshingTopics is private, and its lock is safe.")]
        static bool NewRefreshWasNotStarted(Elnerex.MindManager.Interop.Topic topic, string oldTopicHash)
        {
            lock (_refreshingTopics)
            {
                if (!topic.IsValid)
                {
                    return false;
                }

                if (!_refreshingTopics.ContainsKey(topic.Guid))
                    return false;

                return _refreshingTopics[topic.Guid].Equals(oldTopicHash);
            }
        }

        /// <summary>
        /// Blocks until every recorded refresh thread has ended. Threads that have already finished
        /// are skipped by the IsAlive check.
        /// </summary>
        internal static void WaitAllRefreshFinished()
        {
            List<Thread> threads = null;

            lock (_refreshThreads)
            {
                // Get copy of list to not lock it during all thread joining
                threads = new List<Thread>(_refreshThreads);
            }

            foreach (Thread thread in threads)
            {
                if (thread.IsAlive)
                    thread.Join();
            }
        }

        /// <summary>
        /// Refreshing needs a document that exists, is valid and editable, and is not read-only.
        /// </summary>
        bool IsDocumentValidForRefresh(Elnerex.MindManager.Interop.Document document)
        {
            return document != null && document.IsValid && document.IsEditable && !document.IsReadOnly;
        }

        public void StartRefresh()
        {
            if (!_topic.IsValid)
            {
                return;
            }

            if (IsDocumentValidForRefresh(_topic.Document))
            {
                // The hash of the topic's current XML identifies this refresh, both in the
                // registry and as the argument of the thread.
                var topicHash = Helper.CalcMD5(_topic.Xml);

                // A thread starts only when registration reports new or changed content.
                if (RegTopicRefresh(_topic, topicHash))
                {
                    var methodStart = new ParameterizedThreadStart(RefreshJob);
                    var thread = new Thread(methodStart);

                    // The thread is recorded before it starts, so WaitAllRefreshFinished can see
                    // it even if it is called right after StartRefresh returns.
                    lock (_refreshThreads)
                    {
                        _refreshThreads.Add(thread);
                    }

                    thread.Start(topicHash);
                }
            }
        }

        /// <summary>
        /// Synchronous refresh. It registers the empty string as the hash and ignores the result,
        /// so it runs even when a background refresh for the same topic is registered.
        /// </summary>
        public void Refresh()
        {
            if (!_topic.IsValid)
            {
                return;
            }

            if (IsDocumentValidForRefresh(_topic.Document))
            {
                RegTopicRefresh(_topic, string.Empty);
                RefreshJob(string.Empty);
            }
        }

        void transaction_Execute(Elnerex.MindManager.Interop.Document pDocument)
        {

            // The sub-topics are loaded only if the topic is still a known web-part topic.
            // Clearing BusinessTypeVariationUri afterwards happens only in that case.
            if (IsCorrectWebPartTopic(_topic))
            {
                LoadSubTopics(_subTopicsXml);
                _topic.BusinessTopic.BusinessTypeVariationUri = String.Empty;
            }

        }

        /// <summary>
        /// Returns false if the wrapped topic is invalid, if the given topic has no business topic
        /// or an empty type URI, or if the repository has no template for that URI.
        /// </summary>
        bool IsCorrectWebPartTopic(Elnerex.MindManager.Interop.Topic topic)
        {
            if (!_topic.IsValid)
            {
                return false;
            }

            if (topic.BusinessTopic == null)
            {
                return false;
            }
            else if (String.IsNullOrEmpty(topic.BusinessTopic.BusinessTypeUri))
            {
                return false;
            }

            if (TemplateRepository.Instance.TemplateExists(topic.BusinessTopic.BusinessTypeUri))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the template names a result-count parameter and its value parses to zero
        /// or less. For example, "0" gives true, while "5", "abc" or a missing parameter give
        /// false, because every exception is caught.
        /// </summary>
        bool IsNumberOfRequestedResultsNotPositive()
        {
            var numberOfRequestedResultsTopicPropertyName = _template.NumberOfResultsParam;

            if (string.IsNullOrEmpty(numberOfRequestedResultsTopicPropertyName))
            {
                return false;
            }

            try
            {
                var numberOfRequestedResultsStr = GetCustomProperty(numberOfRequestedResultsTopicPropertyName);
                var numberOfRequestedResults = int.Parse(numberOfRequestedResultsStr);

                if (numberOfRequestedResults <= 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Finds the first template parameter whose name matches exactly, with case counting. If
        /// none matches, it throws an ArgumentNullException that carries a resource message.
        /// Otherwise it reads the parameter's value from the topic.
        /// </summary>
        public string GetCustomProperty(string propertyName)
        {
            Parameter prop = null;
            foreach (var p in _template.Parameters)
            {
                if (p.Name.Equals(propertyName))
                {
                    prop = p;
                    break;
                }
            }

            if (prop == null)
            {
                throw new ArgumentNullException("propParam", Utility.GetResourceString("UnableToFindTopicProperty"));
            }

            return TemplateHelper.GetParameterValue(_topic, prop);
        }

        /// <summary>
        /// Any exception from SetSubTopicsXml is turned into an error dialog and a false result.
        /// </summary>
        public bool LoadSubTopics(string subTopicsXml)
        {
            try
            {
                SetSubTopicsXml(subTopicsXml);
                return true;
            }
            catch
            {
                WebServicesAddIn.ShowAddinError(Utility.GetResourceString("IncorrectlyFormattedSubTopicsXml"));
                return false;
            }
        }

        /// <summary>
        /// Merge order: parse the new XML, index its topics by result id, delete old subtopics
        /// through DeleteSubTopics, then add subtopics only for ids that no remaining subtopic
        /// carries.
        /// </summary>
        internal static void MergeNewSubTopics(Elnerex.MindManager.Interop.Topic topic, string subTopicsXml, Dictionary<string, string> propertyBag)
        {
            // Process new XML, refresh or update
            try
            {
                var newXmlDoc = new XmlDocument();
                var newXmlDocNsManager = new XmlNamespaceManager(newXmlDoc.NameTable);
                newXmlDocNsManager.AddNamespace(AP_PREFIX, AP_NAMESPACE);
                newXmlDocNsManager.AddNamespace(COR_PREFIX, COR_NAMESPACE);
                newXmlDocNsManager.AddNamespace(WPASRI_PREFIX, WPASRI_NAMESPACE);
                newXmlDoc.LoadXml(subTopicsXml);

                // The path is absolute, so the root element must be ap:SubTopics in the ap
                // namespace, or nothing is selected.
                var newResultsSubTopicsNodeList = newXmlDoc.DocumentElement.SelectNodes("/ap:SubTopics/ap:Topic", newXmlDocNsManager);

                if (newResultsSubTopicsNodeList == null)
                {
                    return;
                }

                var newResults = new Dictionary<string, XmlNode>();
                foreach (XmlNode resultNode in newResultsSubTopicsNodeList)
                {
                    var resultId = WebServiceTopicWrapper.GetNodeXPathValue(resultNode, ResultIdCustomAttributeXPathKey, newXmlDocNsManager);

                    // Nodes with no result id are not indexed, and for a repeated id only the
                    // first node is kept.
                    if (!(string.IsNullOrEmpty(resultId) || newResults.ContainsKey(resultId)))
                    {
                        newResults.Add(resultId, resultNode);
                    }
                }

                // Delete old nodes
                DeleteSubTopics(topic, newResults, true, true, true);

                var userSubtopicsCount = GetUsersSubtopicsCount(topic);
                // Subtopics without a result id count as the user's and are left out. For example,
                // 4 remaining subtopics of which 1 is the user's gives 3 old results.
                var numberOfOldSubtopics = topic.AllSubTopics.Count - userSubtopicsCount;
                if (numberOfOldSubtopics < 0)
                    numberOfOldSubtopics = 0;
 
                {
                    // Counted over every returned node, including skipped ones. With 5 returned
                    // nodes and 3 old results, at most 2 subtopics are created.
                    var numberOfTopicsToCreate = newResultsSubTopicsNodeList.Count - numberOfOldSubtopics;
                    if (numberOfTopicsToCreate <= 0)
                    {
                        return;
                    }

                    var oldResults = new Dictionary<string, Elnerex.MindManager.Interop.Topic>();
                    foreach (Elnerex.MindManager.Interop.Topic sub in topic.AllSubTopics)
                    {
                        var resultId = GetTopicXPathValue(sub, ResultIdCustomAttributeXPathKey);
                        if (String.IsNullOrEmpty(resultId))
                        {
                            // A subtopic without a result id gets a fresh Guid as its key, so it
                            // never matches a new result.
                            resultId = System.Guid.NewGuid().ToString();
                        }

                        if (!(String.IsNullOrEmpty(resultId) || oldResults.ContainsKey(resultId)))
                        {
                            oldResults.Add(resultId, sub);
                        }
                    }
                    // Create new
                    int totalCreated = 0;
                    foreach (var newResultPair in newResults)
                    {

                        var resultId = newResultPair.Key;
                        if (!oldResults.ContainsKey(resultId) && totalCreated < numberOfTopicsToCreate)
                        {
                            // The new subtopic takes the whole XML of the result node, then its
                            // text is HTML-decoded and its notes come from the property bag.
                            // ResetDirty runs after all these edits.
                            var newMindmanagerTopic = topic.AddSubTopic("new sub topic");
                            newMindmanagerTopic.Xml = newResultPair.Value.OuterXml;
                            newMindmanagerTopic.Text = DecodeHtmlString(newMindmanagerTopic.Text);
                            UpdateTopicWithPropertyBag(newMindmanagerTopic, resultId, propertyBag);
                            newMindmanagerTopic.ResetDirty();
                            totalCreated++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns one or more chained escapes into the literal character. For example,
        /// "&amp;amp;amp;" becomes "&amp;". Because ampersands are decoded first, "&amp;amp;lt;"
        /// becomes "&amp;lt;" and then "&lt;".
        /// </summary>
        static string DecodeHtmlString(string htmlStr)
        {
            string tmpStr = htmlStr;

            tmpStr = Regex.Replace(tmpStr, "&(amp;|amp)+", "&", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(apos;|apos)+", "'", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(quot;|quot)+", "\"", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(gt;|gt)+", ">", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(lt;|lt)+", "<", RegexOptions.IgnoreCase);

            return tmpStr;
        }

        /// <summary>
        /// Collapses chained escapes to one level instead of decoding them, without regard to case.
        /// For example, "&amp;amp;amp;" becomes "&amp;amp;" and "&amp;QUOT;quot;" becomes
        /// "&amp;quot;".
        /// </summary>
        static string StripExtraHtmlEscaping(string htmlStr)
        {
            string tmpStr = htmlStr;

            tmpStr = Regex.Replace(tmpStr, "&(amp;|amp)+", "&amp;", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(apos;|apos)+", "&apos;", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(quot;|quot)+", "&quot;", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(gt;|gt)+", "&gt;", RegexOptions.IgnoreCase);
            tmpStr = Regex.Replace(tmpStr, "&(lt;|lt)+", "&lt;", RegexOptions.IgnoreCase);

            return tmpStr;
        }

        /// <summary>
        /// For example, result id "r1" and "HtmlNotes" give "subTopic[r1].HtmlNotes".
        /// </summary>
        static string MakeBagKey(string resultId, string propertyName)
        {
            return string.Format("subTopic[{0}].{1}", resultId, propertyName);
        }

        /// <summary>
        /// Sets the topic's XHTML notes only when the bag holds a notes entry for this result id.
        /// An empty result id changes nothing.
        /// </summary>
        public static void UpdateTopicWithPropertyBag(Elnerex.MindManager.Interop.Topic topic, string resultId, Dictionary<string, string> propertyBag)
        {
            if (string.IsNullOrEmpty(resultId))
            {
                return;
            }

            var notesPropertyKey = MakeBagKey(resultId, HtmlNotesPropertyName);
            if (propertyBag.ContainsKey(notesPropertyKey))
            {
                topic.Notes.TextXHTML = StripExtraHtmlEscaping(Helper.FixUnicodeString(propertyBag[notesPropertyKey]));
            }
        }

        /// <summary>
        /// Counts the direct subtopics that carry no result id.
        /// </summary>
        private static int GetUsersSubtopicsCount(Elnerex.MindManager.Interop.Topic topic)
        {
            var usersSubtopicsCount = 0;
            foreach (Elnerex.MindManager.Interop.Topic sub in topic.AllSubTopics)
            {
                if (IsTopicCreatedByUser(sub))
                {
                    usersSubtopicsCount++;
                }
            }

            return usersSubtopicsCount;
        }

        /// <summary>
        /// Collects subtopics for deletion and deletes them after the loop, so the collection being
        /// walked is not changed. A subtopic with a result id goes once the kept count reaches the
        /// number of new results, or when the new results lack its id. Any subtopic not edited by
        /// the user also goes. For example, with 3 new ids and subtopics carrying ids 1, 9, 2, 3,
        /// 4, all of them edited: 9 is out of date, and 4 comes after 3 have been kept, so both are
        /// deleted.
        /// </summary>
        static void DeleteSubTopics(Elnerex.MindManager.Interop.Topic topic, Dictionary<string, XmlNode> newResults, bool notEdited, bool outOfDate, bool extra)
        {
            var existingCnt = 0;

            var toDel = new List<Elnerex.MindManager.Interop.Topic>();

            foreach (Elnerex.MindManager.Interop.Topic sub in topic.AllSubTopics)
            {
                var resultId = GetTopicXPathValue(sub, ResultIdCustomAttributeXPathKey);
                if (extra && existingCnt >= newResults.Count && !string.IsNullOrEmpty(resultId))
                {
                    toDel.Add(sub);
                    continue;
                }

                if (outOfDate && !string.IsNullOrEmpty(resultId) && !newResults.ContainsKey(resultId))
                {
                    toDel.Add(sub);
                    continue;
                }

                if (notEdited && !IsTopicsEditedByUser(sub))
                {
                    toDel.Add(sub);
                    continue;
                }

                if (!string.IsNullOrEmpty(resultId))
                {
                    existingCnt++;
                }
            }

            foreach (var mm in toDel)
            {
                mm.Delete();
            }
        }

        private static bool IsTopicCreatedByUser(Elnerex.MindManager.Interop.Topic topic)
        {
            var resultId = GetTopicXPathValue(topic, ResultIdCustomAttributeXPathKey);
            return string.IsNullOrEmpty(resultId);
        }

        /// <summary>
        /// Returns the matched node's InnerText, which for the result-id attribute is its value, or
        /// null when nothing matches.
        /// </summary>
        static string GetNodeXPathValue(XmlNode node, string xpath, XmlNamespaceManager manager)
        {
            var resultNode = node.SelectSingleNode(xpath, manager);
            if (resultNode == null)
            {
                return null;
            }
            return resultNode.InnerText;
        }

        /// <summary>
        /// Parses the topic's full XML on every call, then evaluates the XPath from its document
        /// element.
        /// </summary>
        private static string GetTopicXPathValue(Elnerex.MindManager.Interop.Topic topic, string xpath)
        {
            var xml = new XmlDocument();
            var nsManager = new XmlNamespaceManager(xml.NameTable);
            nsManager.AddNamespace(AP_PREFIX, AP_NAMESPACE);
            nsManager.AddNamespace(COR_PREFIX, COR_NAMESPACE);
            nsManager.AddNamespace(WPASRI_PREFIX, WPASRI_NAMESPACE);
            xml.LoadXml(topic.Xml);
            var node = xml.DocumentElement.SelectSingleNode(xpath, nsManager);

            if (node == null)
            {
                return null;
            }

            return node.InnerText;
        }

        private static bool IsTopicsEditedByUser(Elnerex.MindManager.Interop.Topic topic)
        {
            var titleText = topic.Title.Text; // Force covariant interop assembly to register topic in MindManager once
            // A subtopic that has its own children counts as edited, whatever its Dirty attributes
            // say.
            if (topic.AllSubTopics.Count > 0)
            {
                return true;
            }

            var xml = new XmlDocument();
            xml.LoadXml(topic.Xml);
            return IsNodeDirty(xml.DocumentElement);
        }

        /// <summary>
        /// Depth-first search that returns true at the first element whose Dirty attribute parses
        /// to an integer above 0. For example, "1" counts as edited, while "0" or "yes" do not.
        /// </summary>
        static bool IsNodeDirty(XmlNode node)
        {
            if (node.Attributes != null)
            {
                var attr = node.Attributes[DirtyAttributeName];
                if (attr != null && !string.IsNullOrEmpty(attr.Value))
                {
                    int isDirty = 0;

                    if (int.TryParse(attr.Value, out isDirty))
                    {
                        if (isDirty > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            if (node.HasChildNodes)
            {
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (IsNodeDirty(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh WebMethodInvoker for each call, picking the request kind from the
        /// template's service type. The raw response stays on the method object, and the returned
        /// copy is passed through FixUnicodeString. An unknown type throws ArgumentException.
        /// </summary>
        public string CallScriptMethod(MethodCallScriptProxy method)
        {
            switch (_template.ServiceType)
            {

                case ServiceType.REST:
                    {
                        method.Response = new WebMethodInvoker(_template).MakeRestRequest(method);
                        break;
                    }
                case ServiceType.SOAP:
                    {
                        method.Response = new WebMethodInvoker(_template).MakeSoapRequest(method);
                        break;
                    }
                case ServiceType.JSON:
                    {
                        method.Response = new WebMethodInvoker(_template).MakeJsonRequest(method);
                        break;
                    }
                default:
                    {
                        throw new ArgumentException(String.Format(Utility.GetResourceString("UnknownServiceType"), _template.ServiceType));
                    }
            }

            return Helper.FixUnicodeString(method.Response);
        }

        #region ITopicWrapper Members


        public void SaveToAttributes(string name, string value)
        {
            // Attributes are kept in the topic's attribute set named by the template URI, so each
            // template has its own names.
            _topic.GetAttributes(_template.URI).SetAttributeValue(name, value);
        }

        public string GetFromAttributes(string name)
        {
            return _topic.GetAttributes(_template.URI).GetAttributeValue(name);
        }

        /// <summary>
        /// Adds the key or overwrites its value.
        /// </summary>
        public void SetPropertyBag(string key, string value)
        {
            if (_propertyBag.ContainsKey(key))
            {
                _propertyBag[key] = value;
                return;
            }

            _propertyBag.Add(key, value);
        }

        public string GetPropertyBag(string key)
        {
            // A missing key gives null.
            return _propertyBag.ContainsKey(key) ? _propertyBag[key] : null;
        }

        public void ClearPropertyBag()
        {
            _propertyBag.Clear();
        }

        public WebServiceTemplate Template
        {
            get { return _template; }
        }

        public string GetTemplateXslt()
        {
            return _template.Xslt;
        }

        public void Log(string str)
        {
        }

        /// <summary>
        /// Backed by the first template parameter marked IsDefault. Get returns null when there is
        /// none, and set then does nothing. Set also stores the value on that Parameter object
        /// before writing it to the topic.
        /// </summary>
        public string SearchString
        {
            get
            {
                Parameter searchParameter = GetSearchParameter();
                return (searchParameter == null) ? null : TemplateHelper.GetParameterValue(_topic, searchParameter);
            }
            set
            {
                Parameter searchParameter = GetSearchParameter();
                if (searchParameter != null)
                {
                    searchParameter.Value = value;
                    TemplateHelper.PutParameterValue(_topic, searchParameter);
                }
            }
        }

        #endregion

        private Parameter GetSearchParameter()
        {
            foreach (Parameter parameter in _template.Parameters)
            {
                if (parameter.IsDefault)
                {
                    return parameter;
                }
            }
            return null;
        }
    }
}
