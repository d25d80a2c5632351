/*
 * Tests web part topics through shell commands and the API. Inserting an imported part fills it
 * with results, and a refresh replaces them but keeps subtopics the user edited or added. A search
 * with no match, or a Count of 0, leaves a single "No matches found" subtopic. A script can reach
 * the topic and a utils object and build the subtopics from returned XML, and the parameters
 * dialog checks values before writing them to the topic.
 */
using System.Linq;
using Elnerex;
using Elnerex.MindManager.Interop;
using WebServices.AddIn;
using WebServices.AddIn.Forms;
using Xunit;

namespace WebServices.Tests
{
    public class TopicTests
    {
        /// <summary>
        /// One-topic SubTopics fragment placed inside a single-quoted script string, so ' + id + '
        /// and ' + text + ' splice the script's variables into the result id and the text.
        /// </summary>
        const string ResultXml = @"<ap:SubTopics xmlns:ap=""http://schemas.elnerex.com/MindManager/Application/2003"" xmlns:cor=""http://schemas.elnerex.com/MindManager/Core/2003""><ap:Topic><cor:Custom Index=""0"" Uri=""http://webparts-addin/search/result/id/"" wpasri:value=""' + id + '"" xmlns:wpasri=""http://webparts-addin/search/result/id/"" /><ap:Text PlainText=""' + text + '"" /></ap:Topic></ap:SubTopics>";

        [Fact]
        public void InsertedWebPartIsFilledAndARefreshKeepsWhatTheUserMadeOrEdited()
        {
            using (var f = new HostFixture())
            {
                f.AddIn.ImportMapPart(f.Template("Stub.Rest Search.mmwsif"));

                // new opens a map, insert adds the part by its path under the map parts folder,
                // wait lets the background refresh end, and print lists the outline with numbers
                // such as "1.1".
                var map = f.Run("new", "insert Web Services/Stub/Rest Search.mmmp", "wait", "print");
                Assert.Contains("1.1 River Walk at Dawn", map);

                // Count 5 is set, yet no "1.5" appears: only four river matches exist.
                map = f.Run("set Search Text=river", "set Count=5", "refresh", "wait", "print");
                Assert.Contains("1.1 River Walk at Dawn", map);
                // HTML in the result is escaped in the printed notes.
                Assert.Contains("notes: A quiet &lt;b&gt;river&lt;/b&gt; path, best before 7 am.", map);
                Assert.Contains("1.4 Kayaking Down the River", map);
                Assert.DoesNotContain("1.5", map);

                // Edits subtopic 1.1, adds a subtopic under 1 and searches "walk": the edited and
                // added subtopics survive the refresh, and results the user did not touch are
                // removed.
                map = f.Run("select 1.1", "edit River walk, my notes", "select 1", "add My own subtopic", "set Search Text=walk", "refresh", "wait", "print");
                Assert.Contains("River walk, my notes", map);
                Assert.Contains("My own subtopic", map);
                Assert.Contains("Forest Mushroom Walk", map);
                Assert.DoesNotContain("Old Mill on the River", map);
                Assert.DoesNotContain("Kayaking Down the River", map);
            }
        }

        [Fact]
        public void NoMatchGivesOneNoMatchesSubtopicAndACountOfZeroCallsNothing()
        {
            using (var f = new HostFixture())
            {
                f.AddIn.ImportMapPart(f.Template("Stub.Rest Search.mmwsif"));

                // A search with no match leaves exactly one subtopic with the no-match text.
                var map = f.Run("new", "insert Web Services/Stub/Rest Search.mmmp", "set Search Text=volcano", "refresh", "wait", "print");
                Assert.Contains("1.1 No matches found", map);
                Assert.DoesNotContain("1.2", map);

                // A Count of 0 calls the service not at all, so no river result appears and only
                // the no-match subtopic remains.
                map = f.Run("set Search Text=river", "set Count=0", "refresh", "wait", "print");
                Assert.Contains("1.1 No matches found", map);
                Assert.DoesNotContain("River", map);
            }
        }

        [Fact]
        public void ScriptReachesTheTopicAndUtilsAndANullResultChangesNothing()
        {
            using (var f = new HostFixture())
            {
                // The whole script is replaced. It stores and reads back the search text as an
                // attribute, keys the result by utils.CalcMD5 of it, and sets that subtopic's
                // notes from the topic cache through a subTopic[id] key. It returns null when the
                // text is "stop".
                var topic = f.NewWebPartTopic(f.Template("Stub.Rest Search.mmwsif", t => t.Script =
                    "function main() { topic.SaveToAttributes('last', topic.GetParameter('Search Text')); topic.SetTopicCache('seen', 'cached');"
                    + " var text = topic.GetFromAttributes('last'), id = utils.CalcMD5(text);"
                    + " if (text == 'stop') return null;"
                    + " topic.SetPropertyBag('subTopic[' + id + '].HtmlNotes', topic.GetTopicCache('seen')); return '" + ResultXml + "'; }"));

                f.AddIn.RefreshBusinessTopic(topic);
                var result = topic.AllSubTopics.Cast<Topic>().Single();
                Assert.Equal(new[] { "river" }, AddInTests.Texts(topic));
                // The MD5 of "river" from Helper matches the id utils.CalcMD5 put into the result
                // XML.
                Assert.Contains(Helper.CalcMD5("river"), result.Xml);
                Assert.Equal("cached", result.Notes.TextXHTML);

                // Writes the parameter straight into the topic's custom properties; "stop" makes
                // the script return null, and the existing subtopic stays.
                topic.DataContainer.CustomProperties.SetCustomPropertyValue("Search Text", "stop");
                f.AddIn.RefreshBusinessTopic(topic);
                Assert.Equal(new[] { "river" }, AddInTests.Texts(topic));
            }
        }

        [Fact]
        public void ParametersDialogChecksTheValuesBeforePuttingThemOnTheTopic()
        {
            using (var f = new HostFixture())
            {
                var topic = f.NewWebPartTopic(f.Template("Stub.Rest Search.mmwsif", t =>
                {
                    // With script validation on, ValidateParams returns a message when Count is
                    // above 3 and null otherwise.
                    t.SupportsScriptValidation = true;
                    t.Script += "function ValidateParams() { return topic.GetParameter('Count') > 3 ? 'At most 3' : null; }";
                }));
                var template = TemplateHelper.GetTemplateFromTopic(topic);

                using (var form = new WebPartParametersForm(topic, new WebServiceTopicWrapper(topic)))
                {
                    // The controls are named after the parameters.
                    var search = form.Controls.Find("Search Text", true)[0];
                    var count = form.Controls.Find("Count", true)[0];
                    Assert.Equal("river", search.Text);

                    // Text that is only whitespace is refused.
                    search.Text = " ";
                    Assert.Equal(Utility.GetResourceString("SpecifyTextToLookFor"), form.ApplyValues());
                    search.Text = "garden";
                    // A Count that is not an integer is refused, and nothing is written: the topic
                    // still holds "river".
                    count.Text = "many";
                    Assert.Equal(Utility.GetResourceString("ParameterMustBeInteger"), form.ApplyValues());
                    Assert.Equal("river", TemplateHelper.GetParameterValue(topic, template.Parameters[0]));

                    count.Text = "5";
                    // The script's own check runs once the built-in checks pass, and its message
                    // is returned.
                    Assert.Equal("At most 3", form.ApplyValues());
                    count.Text = "2";
                    // Null means every check passed, and both values are written to the topic.
                    Assert.Null(form.ApplyValues());
                    Assert.Equal("garden", TemplateHelper.GetParameterValue(topic, template.Parameters[0]));
                    Assert.Equal("2", TemplateHelper.GetParameterValue(topic, template.Parameters[1]));
                }
            }
        }
    }
}
