/*
 * Describes one web-method call for scripts: a name, an HTTP send method and a table of named
 * parameters. Validate passes the whole object to WebMethodInvoker.Validate, and Call passes it to
 * the topic wrapper's CallScriptMethod. Both therefore see the parameters and send method as they
 * stand at that moment. Request, Url and Response are plain public fields with no logic here.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web;

namespace WebServices.AddIn.Scripting
{
    [ComVisible(true)]
    public class MethodCallScriptProxy
    {
        private ITopicWrapper _topicWrapper;
        private string _name;
        private string _sendMethod;
        internal Dictionary<string, string> Parameters = new Dictionary<string, string>();

        public int MaxRequestLength = 2000;

        public string Request;
        public string Url;
        public string Response;

        public MethodCallScriptProxy(ITopicWrapper topicWrapper, string name)
        {
            _topicWrapper = topicWrapper;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public string SendMethod
        {
            get
            {
                // Null, empty, or any value other than GET or POST (compared case-insensitively)
                // is replaced by POST and stored. A valid value keeps its case, so "get" is
                // returned as "get".
                if (string.IsNullOrEmpty(_sendMethod) || (!_sendMethod.ToUpper().Equals("GET") && !_sendMethod.ToUpper().Equals("POST")))
                    _sendMethod = "POST";
                return _sendMethod;
            }
            // Input is trimmed, so " post " is stored as "post".
            set { _sendMethod = value.Trim(); }
        }


        public string Validate()
        {
            return WebMethodInvoker.Validate(this);
        }


        public string Call()
        {
            return _topicWrapper.CallScriptMethod(this);
        }


        /// <summary>
        /// Parameter value will be url-encoded here.
        /// </summary>
        public bool SetParameter(string paramName, string paramValue)
        {
            // UrlEncode turns a value such as "a b&c" into "a+b%26c" before it is stored.
            return SetParameterWithoutEncode(paramName, HttpUtility.UrlEncode(paramValue));
        }

        public bool SetParameterWithoutEncode(string paramName, string paramValue)
        {
            // An existing name is overwritten, so the last value set wins; the result is always
            // true.
            if (Parameters.ContainsKey(paramName))
                Parameters[paramName] = paramValue;
            else
                Parameters.Add(paramName, paramValue);
            return true;
        }


        public string GetParameter(string paramName)
        {
            // A name never set gives null; otherwise the stored value is returned as stored,
            // encoded if SetParameter was used.
            if(Parameters.ContainsKey(paramName))
                return Parameters[paramName];
            return null;
        }
    }
}
