/*
 * Holds the COM object of a parsed script and runs its functions through the owning engine. The
 * dispatch pointer is turned into a runtime object once, at construction. CallMethod only checks
 * that this object is still present and then asks the engine to invoke the named function. Calls
 * therefore fail once Dispose has cleared it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WebServices.AddIn.Scripting
{
    /// <summary>
    /// Wraps the dispatch object of a parsed script; its functions are called by name through the
    /// script engine.
    /// </summary>
    public sealed class ParsedScript : IDisposable
    {
        private object _dispatch;
        private readonly ScriptEngine _engine;

        internal ParsedScript(ScriptEngine engine, IntPtr dispatch)
        {
            _engine = engine;
            _dispatch = Marshal.GetObjectForIUnknown(dispatch);
        }

        public object CallMethod(string methodName, params object[] arguments)
        {
            if (_dispatch == null)
                throw new InvalidOperationException();
            if (methodName == null)
                throw new ArgumentNullException("methodName");
            try
            {
                return _engine.Invoke(methodName, arguments);
            }
            catch
            {
                // A script error recorded by the engine site is thrown in place of the raw
                // failure; otherwise the original exception is rethrown unchanged.
                if (_engine.Site.LastException != null)
                    throw _engine.Site.LastException;
                throw;
            }
        }

        void IDisposable.Dispose()
        {
            // Calls after the first Dispose do nothing.
            if (_dispatch == null)
                return;
            Elnerex.Utility.Release(_dispatch);
            _dispatch = null;
        }
    }
}
