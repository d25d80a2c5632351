/*
 * Applies an XSLT stylesheet, given as a string, to an XML string and returns the output as text.
 * Any failure shows an add-in error and gives null.
 */
using System.Xml;
using Elnerex;

namespace WebServices.AddIn
{
    public class XmlTransformationHelper
    {

        private static string Transform(ref XmlDocument xd, ref XmlDocument xsl)
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            // Auto conformance lets the stylesheet write a fragment as well as a whole document.
            writerSettings.ConformanceLevel = ConformanceLevel.Auto;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, writerSettings))
            {
                System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform(true);
                xslt.Load(new XmlNodeReader(xsl));
                xslt.Transform(new XmlNodeReader(xd), writer);
                return builder.ToString();
            }

        }

        public static string Transform(string xml, string xsl)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument(); 
                // With no resolver, loading the XML does not fetch any external resource.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xml);
                XmlDocument xslDocument = new XmlDocument();
                xslDocument.XmlResolver = null;
                xslDocument.LoadXml(xsl);
                return Transform(ref xmlDocument, ref xslDocument);
            }
            catch (System.Exception)
            {
                WebServicesAddIn.ShowAddinError(Utility.GetResourceString("XsltScriptFailedMessage"));
                return null;
            }
        }
    }
}
