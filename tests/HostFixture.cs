/*
 * Sets up each test's environment: a search service on a free loopback port, registry values under
 * the add-in's base path, a host on a fresh data folder, the add-in loaded from the test output
 * folder, and a command interpreter over the host. Template rewrites the service address in copied
 * templates so they call this fixture's service. Dispose unloads the add-in if a test has not
 * already done so, then releases the host and the service and deletes the data folder. Parallel
 * test runs are turned off for the assembly, since every fixture writes the same current-user
 * registry keys.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Elnerex.MindManager.Interop;
using MapHost;
using Microsoft.Win32;
using SearchService;
using WebServices.AddIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebServices.Tests
{
    /// <summary>
    /// The stand-in host with the add-in loaded by its start class, the stand-in web service on a
    /// free port and a data folder of the test's own.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public const string TopicType = "http://WebServices/TopicType";

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each fixture gets its own folder;
        /// Dispose deletes it.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "webparts-test-" + Guid.NewGuid().ToString("N"));
        public readonly SearchServer Service;
        public readonly HostApplication Host;
        public readonly CommandInterpreter Shell;
        /// <summary>
        /// Not readonly because Start assigns a freshly loaded add-in each time a test starts it
        /// again.
        /// </summary>
        public IWebServicesAddIn AddIn;

        public HostFixture(bool embeddedPartsImported = true, bool hostHasToolsTab = true)
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped right
            // away so the service can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Service = SearchServer.Start(port);

            // Stores the value "test-key" under the cache path named after the service the
            // templates call.
            Registry.CurrentUser.CreateSubKey(WebServicesAddIn.BASE_REG_PATH + @"\Cache\StubSearchService").SetValue("key", "test-key");
            var options = Registry.CurrentUser.CreateSubKey(WebServicesAddIn.BASE_REG_PATH + @"\Options");
            // This flag decides whether loading counts as a first start and imports the embedded
            // parts.
            if (embeddedPartsImported)
                options.SetValue("EmbeddedMapPartsWereImported", true);
            else
                options.DeleteValue("EmbeddedMapPartsWereImported", false);

            Host = new HostApplication(DataFolder);
            // Done before Start so the add-in sees a host without a Tools tab.
            if (!hostHasToolsTab)
                Host.FindTab(HostApplication.ToolsTabUri).Delete();
            Start();
            // Created after Start, over the same host the add-in was loaded into.
            Shell = new CommandInterpreter(Host);
        }

        public void Start()
        {
            // Loads the DLL by path and prog id and casts the returned object to the add-in
            // interface; tests call this again after an unload.
            AddIn = (IWebServicesAddIn)Host.LoadAddIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebServices.AddIn.dll"), HostApplication.WebPartProgId);
        }

        /// <summary>
        /// A copy of a stand-in service template calling this fixture's service, asking for no
        /// parameters, changed as the test wants.
        /// </summary>
        public string Template(string fileName, Action<WebServiceTemplate> change = null)
        {
            // The file is read from the test output folder, and the fixed loopback address in it
            // is replaced by this service's BaseUrl.
            var template = TemplateHelper.LoadTemplateFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            template.WebServiceURL = template.WebServiceURL.Replace("http://127.0.0.1:8765/", Service.BaseUrl);
            // A template without a logo keeps a null LogoImg.
            template.LogoImg = template.LogoImg == null ? null : template.LogoImg.Replace("http://127.0.0.1:8765/", Service.BaseUrl);
            // No prompt means inserting or creating the part asks for no parameters.
            template.PromptUser = ToPromptUser.No;
            change?.Invoke(template);
            // Saved under the same file name, so a dotted name like "Stub.Rest Search.mmwsif"
            // keeps the folder it maps to on import.
            var path = Path.Combine(DataFolder, fileName);
            TemplateHelper.SaveTemplateToFile(template, path);
            return path;
        }

        /// <summary>
        /// A new map with a web-part topic under its central topic, made through the API.
        /// </summary>
        public Topic NewWebPartTopic(string templateFile)
        {
            var topic = (Topic)Host.NewMap(true).CentralTopic.AddSubTopic("web part");
            AddIn.CreateBusinessTopicFromFile(topic, templateFile, false);
            return topic;
        }

        public string Run(params string[] commands)
        {
            // Each command's output is followed by "\n"; if "buttons" prints "Tools", Run returns
            // "Tools\n".
            var output = string.Empty;
            foreach (var command in commands)
                output += Shell.Execute(command) + "\n";
            return output;
        }

        public void Dispose()
        {
            // Some tests unload the add-in themselves, so it is unloaded only while still loaded.
            if (Host.AddIn != null)
                Host.UnloadAddIn();
            Host.Dispose();
            Service.Dispose();
            Directory.Delete(DataFolder, true);
        }
    }
}
