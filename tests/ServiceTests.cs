/*
 * Tests how requests are built and sent. Each of the three service kinds, REST, SOAP and JSON,
 * must fill a topic with the same three river matches when Count is 3. A REST POST sends its
 * parameters as a form body, SOAP escapes raw values as XML, and Validate refuses only GET
 * requests longer than the limit.
 */
using Elnerex;
using WebServices.AddIn;
using WebServices.AddIn.Scripting;
using Xunit;

namespace WebServices.Tests
{
    public class ServiceTests
    {
        [Theory]
        [InlineData("Stub.Rest Search.mmwsif")]
        [InlineData("Stub.Soap Search.mmwsif")]
        [InlineData("Stub.Json Search.mmwsif")]
        public void EachServiceTypeFillsTheTopicWithTheMatchingItems(string templateFile)
        {
            using (var f = new HostFixture())
            {
                // Parameter 0 is the search text and parameter 1 the count, so "3" limits the
                // result to three subtopics.
                var topic = f.NewWebPartTopic(f.Template(templateFile, t => { t.Parameters[0].Value = "river"; t.Parameters[1].Value = "3"; }));
                f.AddIn.RefreshBusinessTopic(topic);
                Assert.Equal(new[] { "River Walk at Dawn", "Old Mill on the River", "Riverside Picnic Spots" }, AddInTests.Texts(topic));
            }
        }

        [Fact]
        public void RestPostSendsTheParametersAsAFormBodyAndSoapEscapesThem()
        {
            using (var f = new HostFixture())
            {
                // SoapRequestXmlns is not used by the REST call; it is needed by the SOAP call
                // further down.
                var template = new WebServiceTemplate { WebServiceURL = f.Service.BaseUrl + "rest", SoapRequestXmlns = "urn:stub-search-service" };
                var method = new MethodCallScriptProxy(null, "Search") { SendMethod = "POST" };
                // SetParameter encodes values, so the space in "rose garden" becomes "+" in the
                // body.
                method.SetParameter("key", "k");
                method.SetParameter("q", "rose garden");

                Assert.Contains("Rose Garden Tour", new WebMethodInvoker(template).MakeRestRequest(method));
                // For POST the parameters go into the body, so the URL has no query string.
                Assert.Equal(f.Service.BaseUrl + "rest", method.Url);
                Assert.Equal("key=k&q=rose+garden", method.Request);

                template.WebServiceURL = f.Service.BaseUrl + "soap";
                method = new MethodCallScriptProxy(null, "Search");
                // These values are left unencoded, so the SOAP request escapes "<herb>" to
                // "&lt;herb&gt;"; the service then searches for the literal text "<herb>" and
                // finds no herb garden.
                method.SetParameterWithoutEncode("key", "k");
                method.SetParameterWithoutEncode("q", "<herb>");
                Assert.DoesNotContain("Herb Garden", new WebMethodInvoker(template).MakeSoapRequest(method));
                Assert.Contains("<q>&lt;herb&gt;</q>", method.Request);
            }
        }

        [Fact]
        public void ValidateRefusesOnlyAGetLongerThanTheLimit()
        {
            // The URL has 21 characters; with "?q=" and 20 letters the request is 44, equal to the
            // limit, and passes, while a 21st letter makes 45 and is refused.
            var method = new MethodCallScriptProxy(null, "Search") { SendMethod = "GET", Url = "http://127.0.0.1/rest", MaxRequestLength = 44 };
            method.SetParameter("q", new string('a', 20));
            Assert.Equal(string.Empty, WebMethodInvoker.Validate(method));

            method.SetParameter("q", new string('a', 21));
            Assert.Equal(Utility.GetResourceString("MaxGETLengthExceed"), WebMethodInvoker.Validate(method));

            // A POST request passes even over the limit, because only GET is checked.
            method.SendMethod = "POST";
            Assert.Equal(string.Empty, WebMethodInvoker.Validate(method));
        }
    }
}
