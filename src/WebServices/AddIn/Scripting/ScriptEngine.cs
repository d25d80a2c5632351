using System;
using System.Runtime.InteropServices;
using Jint;
using Jint.Runtime;

namespace WebServices.AddIn.Scripting
{
    /// <summary>
    /// Runs scripts as JavaScript through Jint; both names ScriptHost asks for (the class id of
    /// the JScript engine and "JScript") give the same engine. Script errors are raised as
    /// ScriptException and kept in Site.LastException.
    /// </summary>
    public sealed class ScriptEngine : IDisposable
    {
        private Engine _engine;
        private readonly ScriptSite _site = new ScriptSite();
        private string _source = string.Empty;

        public ScriptEngine(string language)
        {
            _engine = new Engine();
        }

        public ScriptSite Site
        {
            get { return _site; }
        }

        /// <summary>
        /// Exposes the object to scripts as a global of that name.
        /// </summary>
        public void SetNamedItem(string name, object item)
        {
            _engine.SetValue(name, item);
        }

        /// <summary>
        /// Runs the script text, so that its functions can then be called.
        /// </summary>
        public ParsedScript Parse(string text)
        {
            _source = text;
            try
            {
                _engine.Execute(text);
            }
            catch (JavaScriptException e)
            {
                throw ScriptError(e);
            }

            IntPtr dispatch = Marshal.GetIUnknownForObject(_engine);
            try
            {
                return new ParsedScript(this, dispatch);
            }
            finally
            {
                Marshal.Release(dispatch);
            }
        }

        internal object Invoke(string functionName, object[] arguments)
        {
            try
            {
                return _engine.Invoke(functionName, arguments ?? new object[0]).ToObject();
            }
            catch (JavaScriptException e)
            {
                throw ScriptError(e);
            }
        }

        ScriptException ScriptError(JavaScriptException e)
        {
            var line = e.Location.Start.Line;
            var column = e.Location.Start.Column;
            var lines = _source.Split('\n');
            var exception = new ScriptException(e.Message)
            {
                Description = e.Message,
                Line = line,
                Column = column,
                Number = e.HResult,
                Text = line > 0 && line <= lines.Length ? lines[line - 1].TrimEnd('\r') : string.Empty
            };
            _site.LastException = exception;
            return exception;
        }

        public void Dispose()
        {
            if (_engine != null)
                _engine.Dispose();
            _engine = null;
        }
    }

    /// <summary>
    /// What the engine reports of the scripts it runs.
    /// </summary>
    public sealed class ScriptSite
    {
        public ScriptException LastException { get; internal set; }
    }
}
