using System;
using Elnerex;
using WebServices.AddIn.Scripting;

namespace WebServices.AddIn
{
    public partial class WebServiceTopicWrapper
    {
        /// <summary>
        /// Runs the template's script and merges its ap:SubTopics XML into the topic, unless a newer
        /// refresh of the topic was registered meanwhile. A script that returns null changes
        /// nothing; an empty result gives the single "no matches" subtopic. No exception leaves
        /// this method, since it is the body of a refresh thread.
        /// </summary>
        void RefreshJob(object topicHash)
        {
            var token = (string)topicHash;
            var merged = false;
            try
            {
                ClearPropertyBag();

                if (IsNumberOfRequestedResultsNotPositive())
                    return;

                if (string.IsNullOrEmpty(_template.Script))
                {
                    WebServicesAddIn.ShowAddinError(Utility.GetResourceString("ScriptEmptyMessage"));
                    return;
                }

                _topic.BusinessTopic.BusinessTypeVariationUri = WebServiceTopicType.WaitVariationUri;

                string subTopicsXml;
                using (var scriptHost = new ScriptHost(this))
                {
                    scriptHost.Init();
                    subTopicsXml = scriptHost.Run(_template.Script);
                }

                if (subTopicsXml == null)
                    return;

                if (subTopicsXml.Length == 0)
                    subTopicsXml = string.Format(EmptySubTopicsXml, Utility.GetResourceString(NoMatchesFoundResourceKey));

                if (NewRefreshWasNotStarted(_topic, token))
                {
                    _subTopicsXml = subTopicsXml;
                    var transaction = _topic.Document.NewTransaction(MergeSubTopicsTransactionTitle);
                    transaction.Execute += transaction_Execute;
                    transaction.Start();
                    merged = true;
                }
            }
            catch (Exception)
            {
                WebServicesAddIn.ShowAddinError(Utility.GetResourceString("ScriptFailedMessage"));
            }
            finally
            {
                if (!merged && _topic.IsValid)
                    _topic.BusinessTopic.BusinessTypeVariationUri = String.Empty;
                UnregRefreshTopic(_topic, token);
            }
        }

        /// <summary>
        /// Merges the XML into the topic's subtopics; runs inside the refresh's transaction.
        /// </summary>
        void SetSubTopicsXml(string subTopicsXml)
        {
            new InsertSubTopicsHandler(_topic, subTopicsXml, _propertyBag).Execute(_topic.Document);
        }
    }
}
