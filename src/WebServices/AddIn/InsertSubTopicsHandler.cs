/*
 * Holds one topic together with its sub-topic XML and property bag until Execute merges them into
 * that topic. Dispose releases the topic and clears the reference, so Execute must run before
 * Dispose.
 */
using System.Collections.Generic;
using Elnerex.MindManager.Interop;
using Elnerex;

namespace WebServices.AddIn
{
    internal class InsertSubTopicsHandler : System.IDisposable
    {
        private Topic _topic;
        private string _subTopicsXml;
        private Dictionary<string, string> _propertyBag;

        internal InsertSubTopicsHandler(Topic topic, string subTopicsXml, Dictionary<string, string> propertyBag)
        {
            _topic = topic;
            _subTopicsXml = subTopicsXml;
            _propertyBag = propertyBag;
        }

        internal void Execute(Document pDocument)
        {
            // Floating subtopics of a topic that grows as a flowchart are set to adaptive map
            // growth before the new subtopics are merged.
            if (_topic.SubTopicsLayout.TopicGrowthDirection == MmTopicGrowthDirection.mmTopicGrowthDirectionFlowchart)
                _topic.SubTopicsLayout.FloatingTopicGrowthDirection = MmFloatingTopicGrowthDirection.mmFloatingTopicGrowthDirectionAdaptiveMap;

            // The stored XML and property bag are passed on unchanged, and the merge itself is
            // done by the wrapper.
            WebServiceTopicWrapper.MergeNewSubTopics(_topic, _subTopicsXml, _propertyBag);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
			Utility.Release(_topic);
            // After the field is cleared, the handler no longer holds the topic, so Execute cannot
            // be used after Dispose.
            _topic = null;
        }

        #endregion
    }
}
