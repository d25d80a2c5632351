/*
 * Tests of the add-in's life cycle and public API, each driving its own HostFixture inside a using
 * block so the host, the search service and the data folder are torn down afterwards. On a first
 * start the embedded web parts are imported as map parts under a "Web Services" folder, and
 * stopping removes the buttons, the business type and any Tools tab the add-in made. Stopping also
 * waits for a background refresh that is still running. Other tests import a template with a
 * dotted file name and call the API to set parameters and refresh, both synchronously and in the
 * background.
 */
using System.IO;
using System.Linq;
using Elnerex.MindManager.Interop;
using MapHost;
using WebServices.AddIn;
using Xunit;

namespace WebServices.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Each name is checked twice: as a map part file name with ".mmmp" added, and as the
        /// description of the template on that part's central topic.
        /// </summary>
        static readonly string[] EmbeddedParts = { "Amazon Search", "eBay Search", "Flickr Photo Search", "Google Search", "Windows Live Search" };

        [Fact]
        public void FirstStartImportsTheEmbeddedPartsAndStopRemovesWhatStartAdded()
        {
            // Puts a 100000-character junk file named like an embedded part into the temp folder
            // before the add-in loads; the loop below still expects that part to open with the
            // right business type and description.
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "Amazon Search.mmwsif"), new string('x', 100000));
            // embeddedPartsImported false deletes the registry flag, so this load counts as the
            // first start.
            using (var f = new HostFixture(embeddedPartsImported: false))
            {
                // Run appends "\n" to the shell output, so Contains is used on the button listing.
                Assert.Contains("Tools > Web Parts > Import Web Part [Import_WebPart]", f.Run("buttons"));
                var webServices = Path.Combine(f.Host.GetPath(MmDirectory.mmDirectoryMapParts), "Web Services");
                foreach (var name in EmbeddedParts)
                {
                    var part = f.Host.OpenMap(Path.Combine(webServices, name + ".mmmp"), false).CentralTopic;
                    Assert.Equal(HostFixture.TopicType, part.BusinessTypeUri);
                    Assert.Equal(name, TemplateHelper.GetTemplateFromTopic(part).Description);
                }

                // After unloading, the Tools tab is left with no buttons, giving "Tools" plus the
                // newline Run adds.
                f.Host.UnloadAddIn();
                Assert.Equal("Tools\n", f.Run("buttons"));
                Assert.Null(f.Host.FindBusinessType(HostFixture.TopicType));

                // With the parts folder deleted, a second start must not import again: the test
                // expects the flag written by the first start to stop a second import, so "parts"
                // lists nothing.
                Directory.Delete(webServices, true);
                f.Start();
                Assert.Contains("(no map parts)", f.Run("parts"));
            }
        }

        [Fact]
        public void StopWaitsForARunningRefreshAndRemovesAToolsTabTheAddInMade()
        {
            // hostHasToolsTab false deletes the host's Tools tab before loading, so the tab seen
            // in the button listing is one the add-in created.
            using (var f = new HostFixture(hostHasToolsTab: false))
            {
                Assert.Contains("Tools > Web Parts > Import Web Part [Import_WebPart]", f.Run("buttons"));
                // Adds a one-second busy loop at the start of main so the refresh is still running
                // when the unload begins.
                var topic = f.NewWebPartTopic(f.Template("Stub.Rest Search.mmwsif", t => t.Script = t.Script.Replace(
                    "function main() {", "function main() { for (var end = Date.now() + 1000; Date.now() < end; ) {}")));
                f.AddIn.StartRefreshBusinessTopic(topic);
                // The results are present after unloading, so the unload waited for the background
                // refresh to finish rather than dropping it.
                f.Host.UnloadAddIn();
                Assert.Contains("River Walk at Dawn", Texts(topic));
                Assert.Null(f.Host.FindTab(HostApplication.ToolsTabUri));
            }
        }

        [Fact]
        public void ImportMakesTheWebPartInTheFolderOfADottedFileName()
        {
            using (var f = new HostFixture())
            {
                // For "Stub.Rest Search.mmwsif" the part is expected at Web Services/Stub/Rest
                // Search.mmmp: the text before the dot becomes a subfolder and the rest becomes
                // the part name.
                f.AddIn.ImportMapPart(f.Template("Stub.Rest Search.mmwsif"));

                var file = Path.Combine(f.Host.GetPath(MmDirectory.mmDirectoryMapParts), "Web Services", "Stub", "Rest Search.mmmp");
                var topic = f.Host.OpenMap(file, false).CentralTopic;
                Assert.Equal(HostFixture.TopicType, topic.BusinessTypeUri);
                Assert.Equal("Rest Search", TemplateHelper.GetTemplateFromTopic(topic).Description);
                Assert.Contains("logo.png", topic.Xml);
                // Importing writes the part only; no search runs, so the topic has no subtopics.
                Assert.Equal(0, topic.AllSubTopics.Count);
            }
        }

        [Fact]
        public void TheApiWorksOnTheObjectTheStartClassHandsOn()
        {
            using (var f = new HostFixture())
            {
                var topic = (Topic)f.Host.NewMap(true).CentralTopic.AddSubTopic("web part");
                var template = f.AddIn.CreateBusinessTopicFromFile(topic, f.Template("Stub.Rest Search.mmwsif"), false);

                Assert.Equal("Rest Search", template.Description);
                Assert.Equal(HostFixture.TopicType, topic.BusinessTopic.BusinessTypeUri);
                // "river" is the template's default for its first parameter, read back from the
                // topic.
                Assert.Equal("river", TemplateHelper.GetParameterValue(topic, template.Parameters[0]));
                Assert.Equal(0, topic.AllSubTopics.Count);

                // Changing the template object alone does not reach the topic; SetParameters
                // writes the values onto it before the refresh uses them.
                template.Parameters[0].Value = "garden";
                f.AddIn.SetParameters(topic, template.Parameters.ToArray());
                f.AddIn.RefreshBusinessTopic(topic);
                Assert.Equal(new[] { "Rose Garden Tour", "Herb Garden Basics", "Rooftop Garden Ideas", "Garden Birds of Spring" }, Texts(topic));

                template.Parameters[0].Value = "mountain";
                f.AddIn.SetParameters(topic, template.Parameters.ToArray());
                // StartRefreshBusinessTopic returns before the refresh ends, so the shell's "wait"
                // is run before checking; the three mountain results replace the four garden ones.
                f.AddIn.StartRefreshBusinessTopic(topic);
                f.Run("wait");
                Assert.Equal(new[] { "Mountain Hut Trail", "Mountain Lake Camping", "Winter Mountain Safety" }, Texts(topic));
            }
        }

        /// <summary>
        /// Returns the texts of all subtopics in order; ServiceTests and TopicTests use it as well.
        /// </summary>
        internal static string[] Texts(Topic topic)
        {
            return topic.AllSubTopics.Cast<Topic>().Select(t => t.Text).ToArray();
        }
    }
}
