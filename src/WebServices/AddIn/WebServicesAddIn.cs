/*
 * Root object of the add-in. The constructor hands the application to Helper, registers the
 * web-service topic type, adds ribbon controls, and imports the bundled templates on the first
 * run. A registry flag under the current user records that first import. Public methods load
 * templates from files, write parameter values into topics, and refresh topics through
 * WebServiceTopicWrapper, either inline or on a background thread. Dispose waits for those
 * background refreshes before releasing the application and tearing down the other pieces.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Elnerex.MindManager.Interop;
using Elnerex;
using Microsoft.Win32;

namespace WebServices.AddIn
{
    [ComVisible(false)]
    partial class WebServicesAddIn : IDisposable, IWebServicesAddIn
    {
        public const string ProgId = "Elnerex.Mm8WebPart.AddIn";
        
        /// <summary>
        /// Text put into the {0} of error messages by ShowAddinError.
        /// </summary>
        const string WebPartsComponentName = "\"Web Part add-in\"";

        const string IMPORT_WEB_PART_COMMAND_NAME = "Import_WebPart";
        const string IMPORT_WEB_PART_COMMAND_TITLE = "Import Web Part";

        const string ToolsRibbonTabTitle = "Tools";
        const string ToolsRibbonTabUri = "http://www.elnerex.com/MindManager/Ribbon/2007/ToolsTab";

        const string importExt = ".mmwsif";
        const string importFilter = "Web Part Description (*.mmwsif)|*.mmwsif";
        const string importDialogTitle = "Import Web Part";

        /// <summary>
        /// Key under HKEY_CURRENT_USER. Its Options subkey holds the first-run import flag.
        /// </summary>
        internal const string BASE_REG_PATH = @"Software\Elnerex\MindManager\16\AddIns\Elnerex.Mm8WebPart.AddIn.16";
        const string REG_OPTIONS_PATH = BASE_REG_PATH + @"\Options";
        const string REG_VALUE = "EmbeddedMapPartsWereImported";

        /// <summary>
        /// Short names of embedded resources, which CreateTempFile finds under the
        /// "WebServices.AddIn.TemplateLinks." prefix.
        /// </summary>
        private string[] EMBEDDED_TEMPLATES = new string[] { "Amazon Search.mmwsif", "eBay Search.mmwsif", "Flickr Photo Search.mmwsif", "Google Search.mmwsif", "Windows Live Search.mmwsif" };

        readonly Elnerex.MindManager.Interop.Application _application;

        bool _newRibbonTabCreated;

        Elnerex.MindManager.Interop.ribbonTab _ribbonTab;
        Elnerex.MindManager.Interop.RibbonGroup _ribbonGroup;
        Elnerex.MindManager.Interop.Command _importWebPartCommand;
        Elnerex.MindManager.Interop.Control _importWebPartButton;

        readonly WebServiceTopicType _webServiceTopicType;

        public void ImportMapPart(string path)
        {
            Helper.ImportMapPart(path);
        }

        /// <summary>
        /// Loads the template, marks the topic as a web-service topic, then writes each template
        /// parameter's value into the topic.
        /// </summary>
        public WebServiceTemplate CreateBusinessTopicFromFile(Topic topic, string fileName, bool showParametersDialog)
        {
            var template = TemplateHelper.LoadTemplateFromFile(fileName);
            Helper.MarkTopicAsWebServiceTopic(topic, template, showParametersDialog);
            SetParameters(topic, template.Parameters.ToArray());

            return template;
        }

        public void SetParameters(Topic topic, Parameter[] parameters)
        {
            foreach (var parameter in parameters)
                TemplateHelper.PutParameterValue(topic, parameter);
        }

        /// <summary>
        /// The template is read from the topic itself, and the refresh runs on the calling thread.
        /// </summary>
        public void RefreshBusinessTopic(Topic topic)
        {
            var template = TemplateHelper.GetTemplateFromTopic(topic);

            var topicWrapper = new WebServiceTopicWrapper(topic, template);
            topicWrapper.Refresh();
        }

        public void StartRefreshBusinessTopic(Topic topic)
        {
            var template = TemplateHelper.GetTemplateFromTopic(topic);

            var topicWrapper = new WebServiceTopicWrapper(topic, template);
            topicWrapper.StartRefresh();
        }

        public WebServicesAddIn(Elnerex.MindManager.Interop.Application application)
        {
            _application = application;

            // Helper is set up before anything else here reads from it.
            Helper.Initialize(_application);

            _webServiceTopicType = new WebServiceTopicType(_application, Helper.GetWebPartIconPath());
            Helper.SetWebServiceTopicType(_webServiceTopicType);
            _webServiceTopicType.Register();

            AddRibbonControls();

            // The flag is set only after every bundled template has been imported. If an import
            // throws, the flag stays unset and the next start tries again.
            if (!EmbeddedMapPartsWereImported)
            {
                ImportEmbeddedMapParts();
                EmbeddedMapPartsWereImported = true;
            }
        }
        
        /// <summary>
        /// Stored as a string value. Setting true writes "True", which the getter lower-cases to
        /// match "true". The key is closed in every case.
        /// </summary>
        bool EmbeddedMapPartsWereImported
        {
            get
            {
                RegistryKey options = GetOptionsKey();

                try
                {
                    return options.GetValue(REG_VALUE) != null && ((string)options.GetValue(REG_VALUE)).ToLower() == "true";
                }
                finally
                {
                    options.Close();
                }
            }
            set
            {
                RegistryKey options = GetOptionsKey();

                try
                {
                    options.SetValue(REG_VALUE, value);
                }
                finally
                {
                    options.Close();
                }
            }
        }

        void ImportEmbeddedMapParts()
        {
            string tempFile;

            foreach (var templateName in EMBEDDED_TEMPLATES)
            {
                // Each template is copied to a temporary file, imported, and then deleted.
                tempFile = CreateTempFile(templateName);
                ImportMapPart(tempFile);
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Copies the embedded resource as text into the temp directory under the same name,
        /// overwriting any file already there. For example, "Google Search.mmwsif" is read from the
        /// resource "WebServices.AddIn.TemplateLinks.Google Search.mmwsif".
        /// </summary>
        string CreateTempFile(string fileShortName)
        {
            string tempFileName = Path.GetTempPath() + fileShortName;

            using (Stream input = GetType().Assembly.GetManifestResourceStream("WebServices.AddIn.TemplateLinks." + fileShortName))
            using (StreamReader sr = new StreamReader(input))
            using (Stream output = new FileInfo(tempFileName).Create())
            using (StreamWriter sw = new StreamWriter(output))
            {
                sw.Write(sr.ReadToEnd());
            }

            return tempFileName;
        }

        /// <summary>
        /// Opens the options key with write access and creates it when it is missing. The caller
        /// must close it.
        /// </summary>
        RegistryKey GetOptionsKey()
        {
            RegistryKey result = Registry.CurrentUser.OpenSubKey(REG_OPTIONS_PATH, true);

            if (result == null)
            {
                result = Registry.CurrentUser.CreateSubKey(REG_OPTIONS_PATH);
            }

            return result;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs first so background refreshes finish while the objects they use still live.
                WebServiceTopicWrapper.WaitAllRefreshFinished();

                Utility.Release(_application);

                RemoveRibbonControls();
                Helper.Dispose();
                _webServiceTopicType.Dispose();
                TemplateRepository.Instance.Clear();
            }
        }

        /// <summary>
        /// Reports the command as always enabled and never checked.
        /// </summary>
        private void _command_UpdateState(ref bool pEnabled, ref bool pChecked)
        {
            pEnabled = true;
            pChecked = false;
        }

        void _debugCommand_Click()
        {
            // Yes replaces the selected topic's XML with the clipboard text. No copies that XML to
            // the clipboard.
            Topic topic = _application.ActiveDocument == null ? null : _application.ActiveDocument.Selection.PrimaryTopic;
            if (topic != null)
            {
                if (MessageBox.Show("Do you want to set xml", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    topic.Xml = Clipboard.GetText();
                }
                else
                {
                    Clipboard.SetText(topic.Xml);
                }
            }
        }

        void _importWebPartCommand_Click()
        {
            // Offers only .mmwsif files. Cancelling imports nothing.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = importDialogTitle;
            fileDialog.DefaultExt = importExt;
            fileDialog.Filter = importFilter;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                Helper.ImportMapPart(fileDialog.FileName);
            }
        }

        string GetCurrentPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The argument is a format string whose {0} receives the component name. Null or empty
        /// messages show nothing. The application window owns the dialog when Helper has an
        /// application.
        /// </summary>
        internal static void ShowAddinError(string formatMessage)
        {
            if (!string.IsNullOrEmpty(formatMessage))
            {
                if (Helper.Application != null)
                {
                    MessageBox.Show(Helper.ApplicationWindow, string.Format(formatMessage, WebPartsComponentName), Utility.GetResourceString("ErrorTitle"));
                }
                else
                {
                    MessageBox.Show(string.Format(formatMessage, WebPartsComponentName), Utility.GetResourceString("ErrorTitle"));
                }
            }
        }
    }
}
