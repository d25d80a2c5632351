/*
 * Exception type for script failures, carrying the error's description, line, column, number and
 * text. Callers can read these properties, but only code in the same assembly can set them.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace WebServices.AddIn.Scripting
{
    [Serializable]
    public class ScriptException : Exception
    {
        #region Contructors

        public ScriptException() : base("Script Exception") { }

        public ScriptException(string message) : base(message) { }

        /// <summary>
        /// Passing null as the message makes the base class supply its default message.
        /// </summary>
        public ScriptException(Exception innerException) : base(null, innerException) { }

        public ScriptException(string message, Exception innerException) : base(message, innerException) { }

        protected ScriptException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion

        #region Properties

        public string Description { get; internal set; }

        public int Line { get; internal set; }

        public int Column { get; internal set; }

        public int Number { get; internal set; }

        public string Text { get; internal set; }

        #endregion
    }
}
