/*
 * Static helpers that turn WebServiceTemplate objects into XML and back with XmlSerializer, using
 * strings, files or XML stored in a topic attribute, and that read or write one template parameter
 * on a topic. A parameter marked VisibleInCustomProperties goes through the topic's custom
 * properties, converted according to its Type string. Any other parameter goes through the
 * attributes of the topic's business type as plain text. GetTemplateFromTopic reads the stored XML
 * with GetAttributeValue and passes it to CreateTemplateFromXML.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Elnerex;
using Elnerex.MindManager.Interop;

namespace WebServices.AddIn
{
    public class TemplateHelper
    {
        public static WebServiceTemplate CreateTemplateFromXML(string xml)
        {
            StringReader stringReader = new StringReader(xml);
            XmlSerializer reader = new XmlSerializer(typeof(WebServiceTemplate));
            return (WebServiceTemplate)reader.Deserialize(stringReader);
        }

        public static string GetXMLFromTemplate(WebServiceTemplate webServiceTemplate)
        {
            XmlSerializer l_serializer = new XmlSerializer(typeof(WebServiceTemplate));
            StringWriter l_stringWriter = new StringWriter();
            l_serializer.Serialize(l_stringWriter, webServiceTemplate);
            return l_stringWriter.ToString();
        }

        /// <summary>
        /// If opening or deserializing the file fails, the add-in error message is shown first and
        /// the same exception is then rethrown with its stack trace intact, so callers still
        /// receive it.
        /// </summary>
        public static WebServiceTemplate LoadTemplateFromFile(string fileName)
        {
            try
            {
                XmlSerializer l_serializer = new XmlSerializer(typeof(WebServiceTemplate));
                using (TextReader l_reader = new StreamReader(fileName))
                {
                    WebServiceTemplate l_template = (WebServiceTemplate)l_serializer.Deserialize(l_reader);
                    l_reader.Close();
                    return l_template;
                }
            }
            catch
            {
                WebServicesAddIn.ShowAddinError(Utility.GetResourceString("ComponentProblemMessage"));
                throw;
            }
        }

        public static void SaveTemplateToFile(WebServiceTemplate template, string fileName)
        {
            XmlSerializer l_serializer = new XmlSerializer(typeof (WebServiceTemplate));
            using (TextWriter l_writer = new StreamWriter(fileName))
            {
                l_serializer.Serialize(l_writer, template);
            }
        }

        /// <summary>
        /// Both branches return text: the custom property value is turned into a string with
        /// ToString, while a missing attribute collection or a missing attribute gives an empty
        /// string rather than null.
        /// </summary>
        public static string GetParameterValue(Topic topic, Parameter parameter)
        {
            if (parameter.VisibleInCustomProperties)
            {
                return topic.DataContainer.CustomProperties.GetCustomPropertyValue(parameter.Name).ToString();
            }
            else
            {
                CustomAttributes attributes = topic.GetAttributes(topic.BusinessTopic.BusinessTypeUri);
                if (attributes != null && attributes.HasAttribute(parameter.Name))
                {
                    return attributes.GetAttributeValue(parameter.Name);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public static void PutParameterValue(Topic topic, Parameter parameter)
        {
            if (parameter.VisibleInCustomProperties)
            {
                object value = null;
                try
                {
                    // The Type string picks the conversion; for example, Type "int" with Value
                    // "42" stores the integer 42. A Type other than the four listed leaves value
                    // null, so nothing is written.
                    switch (parameter.Type)
                    {
                        case "string":
                            value = parameter.Value;
                            break;
                        case "int":
                            value = Convert.ToInt32(parameter.Value);
                            break;
                        case "date":
                            value = Convert.ToDateTime(parameter.Value);
                            break;
                        case "bool":
                            value = Convert.ToBoolean(parameter.Value);
                            break;
                    }
                }
                catch (Exception)
                {
                    return;
                }

                if (value == null) return;
                topic.DataContainer.CustomProperties.SetCustomPropertyValue(parameter.Name, value);
            }
            else
            {
                CustomAttributes attributes = topic.GetAttributes(topic.BusinessTopic.BusinessTypeUri);
                if (attributes != null)
                {
                    // Attributes receive the raw string, with no conversion by Type.
                    attributes.SetAttributeValue(parameter.Name, parameter.Value);
                }
            }
        }

        public static WebServiceTemplate GetTemplateFromTopic(Topic topic)
        {
            CustomAttributes custAttr = topic.GetAttributes(WebServiceTopicType.TopicTypeUri);
            string xml = custAttr.GetAttributeValue("CustomAtrribute");
            Utility.Release(custAttr);
            // Stored XML that is null or empty yields null instead of a template.
            if (!string.IsNullOrEmpty(xml))
            {
                return CreateTemplateFromXML(xml);
            }
            return null;
        }
    }
}
