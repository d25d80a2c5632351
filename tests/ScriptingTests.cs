/*
 * Tests the script engine wrapper and the request signer. A syntax error in parsed JScript raises
 * a ScriptException giving the line number, the text of that line and a description, and the same
 * instance is kept as the site's LastException. CallMethod passes arguments to a script function,
 * reaches .NET objects exposed by name, and rethrows runtime errors in the same way. The signing
 * test checks the exact URL built for a fixed time.
 */
using System;
using AmazonProductAdvtApi;
using WebServices.AddIn.Scripting;
using Xunit;

namespace WebServices.Tests
{
    public class ScriptingTests
    {
        [Fact]
        public void SyntaxErrorRaisesScriptExceptionWithItsPlace()
        {
            using (var engine = new ScriptEngine("JScript"))
            {
                // The error is on the second line of the script, so the line number is 1-based.
                var e = Assert.Throws<ScriptException>(() => engine.Parse("function main() {\n  return 1 +;\n}"));

                Assert.Equal(2, e.Line);
                Assert.Equal("  return 1 +;", e.Text);
                Assert.False(string.IsNullOrEmpty(e.Description));
                Assert.Same(e, engine.Site.LastException);
            }
        }

        [Fact]
        public void CallMethodCallsTheScriptFunctionAndRethrowsItsError()
        {
            using (var engine = new ScriptEngine("JScript"))
            {
                // Version(1, 2) has Minor 2, so twice("ab") gives "ab" + "ab" + 2 = "abab2".
                engine.SetNamedItem("host", new Version(1, 2));
                var script = engine.Parse("function twice(s) { return s + s + host.Minor; } function fail() { return missing.value; }");

                Assert.Equal("abab2", script.CallMethod("twice", "ab"));
                // missing is not defined, so the runtime error comes back as a ScriptException
                // that is also recorded on the site.
                var e = Assert.Throws<ScriptException>(() => script.CallMethod("fail"));
                Assert.Same(e, engine.Site.LastException);
            }
        }

        [Fact]
        public void SignsAsTheSignatureVersion2ExampleDoes()
        {
            // The expected URL shows how Sign works: AWSAccessKeyId and Timestamp, taken from the
            // first argument and the given UTC time, are added; parameters are sorted by name;
            // commas and colons are percent-encoded; and the Signature, with "+" and "=" encoded,
            // comes last.
            var signed = new SignedRequestHelper("00000000000000000000", "1234567890").Sign(
                "http://webservices.amazon.com/onca/xml?Service=AWSECommerceService&Operation=ItemLookup&ItemId=0679722769&ResponseGroup=ItemAttributes,Offers,Images,Reviews&Version=2009-01-06",
                new DateTime(2009, 1, 1, 12, 0, 0, DateTimeKind.Utc));

            Assert.Equal("http://webservices.amazon.com/onca/xml?AWSAccessKeyId=00000000000000000000&ItemId=0679722769&Operation=ItemLookup"
                + "&ResponseGroup=ItemAttributes%2COffers%2CImages%2CReviews&Service=AWSECommerceService&Timestamp=2009-01-01T12%3A00%3A00Z"
                + "&Version=2009-01-06&Signature=Nace%2BU3Az4OhN7tISqgs1vdLBHBEijWcBeCqL5xN9xg%3D", signed);
        }
    }
}
