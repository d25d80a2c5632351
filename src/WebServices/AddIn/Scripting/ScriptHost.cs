/*
 * Hosts a script engine for one topic. The constructor creates the engine and a topic proxy whose
 * message and error events open message boxes. Init must then register that proxy and its
 * utilities under the script names "topic" and "utils". Run and ValidateParams parse a script and
 * call its main or ValidateParams function. CallFunction calls any function on the script parsed
 * last, so one of those must run first. A ScriptException is shown to the user and yields a null
 * result.
 */
using System;
using System.Security;
using System.Web;
using Elnerex;

namespace WebServices.AddIn.Scripting
{
    public class ScriptHost : IDisposable
    {
        public const double ApiVer = 1.0;

        private const string ScriptLanguage = "JScript";
        private const string BaseObjName = "topic";
        private const string UtilsObjName = "utils";
        private const string MainFunction = "main";
        private const string ValidationFunction = "ValidateParams";

        private ScriptEngine _engine; //Script engine
        private TopicScriptProxy _baseObj;
        private ParsedScript _parsedScript;

        private ITopicWrapper _topicWrapper;

        public ScriptHost(ITopicWrapper topicWrapper)
        {
            try
            {
                // Any failure creating the engine from this class id is ignored, leaving the
                // engine null so the language-name fallback below is used.
                _engine = new ScriptEngine("{16d51579-a30b-4c8b-a276-0ff4dc41e755}");
            }
            catch (Exception)
            { }

            if (_engine == null)
            {
                _engine = new ScriptEngine(ScriptLanguage);
            }
            _topicWrapper = topicWrapper;
            _baseObj = new TopicScriptProxy(topicWrapper, new ScriptUtils(this));
            _baseObj.OnErrorEvent = ShowMessage;
            _baseObj.OnMessageEvent = ShowMessage;
        }

        public void Dispose()
        {
            // The engine is disposed before the parsed script, and both are nulled, so a second
            // Dispose does nothing.
            if (_engine!=null)
                _engine.Dispose();
            _engine = null;
            if (_parsedScript != null)
                ((IDisposable)_parsedScript).Dispose();
            _parsedScript = null;
        }

        public void Init()
        {
            _engine.SetNamedItem(BaseObjName, _baseObj);
            _engine.SetNamedItem(UtilsObjName, _baseObj.Utils);
        }

        public string Run(string script)
        {
            return RunScript(script, MainFunction, null);
        }

        public string ValidateParams(string script)
        {
            return RunScript(script, ValidationFunction, null);
        }

        public string CallFunction(string functionName, string param)
        {
            return RunScript(null, functionName, param);
        }

        public void ShowMessage(string str, string title)
        {
            // The box is owned by the application window when an application object is present.
            if (Helper.Application!=null)
                System.Windows.Forms.MessageBox.Show(Helper.ApplicationWindow, str, title);
            else
                System.Windows.Forms.MessageBox.Show(str, title);
        }

        private string RunScript(string script, string functionName, string param)
        {
            string retVal = null;
            try
            {
                //Parse script
                object[] prms = null;
                // A single argument becomes a one-element array; without one, prms stays null.
                if (param!=null)
                {
                    prms = new object[1];
                    prms[0] = param;
                }
                if (script!=null)  // Used in cases, when we want to run precompiled script
                {
                    // The previous script is disposed only after the new one parses, so a parse
                    // error leaves the old one callable.
                    ParsedScript parsedScript = _engine.Parse(script);
                    if (_parsedScript != null)
                        ((IDisposable)_parsedScript).Dispose();
                    _parsedScript = parsedScript;
                }

                // With no script given and none parsed earlier, _parsedScript is null here and the
                // resulting exception is not caught below.
                object result = _parsedScript.CallMethod(functionName, prms);
                if(result!=null)
                    retVal = result.ToString();
            }
            catch(ScriptException se)
            {
                ShowMessage(se.Message, "");                
            }
            // Null when the function returns nothing or a script error was shown.
            return retVal;
        }
    }
}
