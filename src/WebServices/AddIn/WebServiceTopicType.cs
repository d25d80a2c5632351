using System;
using System.Windows.Forms;
using Elnerex.MindManager.Interop;
using WebServices.AddIn.Forms;

namespace WebServices.AddIn
{
    /// <summary>
    /// The web-part business topic type: registers it with the host, asks for a new web-part
    /// topic's parameters and refreshes the topic when the host adds or refreshes it.
    /// </summary>
    internal class WebServiceTopicType : IDisposable
    {
        internal const string TopicTypeUri = "http://WebServices/TopicType";
        /// <summary>
        /// The variation a topic shows while its refresh runs.
        /// </summary>
        internal const string WaitVariationUri = "http://WebServices/TopicType/Wait";

        readonly Elnerex.MindManager.Interop.Application _application;
        readonly string _iconPath;
        BusinessType _businessType;

        public WebServiceTopicType(Elnerex.MindManager.Interop.Application application, string iconPath)
        {
            _application = application;
            _iconPath = iconPath;
            ShowParametersDialog = true;
            TopicAddedHandlingEnabled = true;
        }

        /// <summary>
        /// False while code that marks a topic itself sets its parameters.
        /// </summary>
        public bool ShowParametersDialog { get; set; }

        public bool TopicAddedHandlingEnabled { get; set; }

        public void Register()
        {
            _businessType = _application.BusinessTypes.Add(TopicTypeUri, _iconPath);
            _businessType.AddVariation(WaitVariationUri, Helper.GetWaitIconPath());
            _businessType.BusinessTopicAdded += BusinessTopicAdded;
            _businessType.Refresh += Refresh;

            // No template of its own: a web-part topic keeps its template in its attributes.
            TemplateRepository.Instance.AddTemplate(TopicTypeUri, null);
        }

        void BusinessTopicAdded(Document pDocument, Topic pTopic)
        {
            if (!TopicAddedHandlingEnabled || !ShowParametersDialog)
                return;

            var topicWrapper = new WebServiceTopicWrapper(pTopic);
            if (topicWrapper.Template.PromptUser != ToPromptUser.No)
            {
                using (var dialog = new WebPartParametersForm(pTopic, topicWrapper))
                {
                    if (dialog.ShowDialog(Helper.ApplicationWindow) != DialogResult.OK)
                        return;
                }
            }

            topicWrapper.StartRefresh();
        }

        void Refresh(Document pDocument, Topic pTopic)
        {
            new WebServiceTopicWrapper(pTopic).StartRefresh();
        }

        public void Dispose()
        {
            _businessType.BusinessTopicAdded -= BusinessTopicAdded;
            _businessType.Refresh -= Refresh;
            _businessType.Delete();
        }
    }
}
