/*
 * Describes one web service template as public fields, which XmlSerializer in TemplateHelper reads
 * and writes. Parameters starts as an empty list, so a newly created template already has a list
 * to add to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WebServices.AddIn
{
    [Serializable]
    [ComVisible(true)]
    public class WebServiceTemplate
    {
        public String Name;
        public String Description;
        public String URI;
        public String WebServiceURL;
        public String WsdlURL;
        public ServiceType ServiceType;
        public String NumberOfResultsParam;
        public String LogoImg;
        public String Xslt;
        public List<Parameter> Parameters = new List<Parameter>();
        public ToPromptUser PromptUser;
        public bool SupportsScriptValidation;
        public String PromptLabel;
        public string SoapRequestXmlns;
        public String Script;
    }
}
