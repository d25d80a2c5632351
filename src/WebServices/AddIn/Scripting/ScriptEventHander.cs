namespace WebServices.AddIn.Scripting
{
    /// <summary>
    /// Delegate handler for IScriptManager events
    /// </summary>
    /// <param name="str">String to log</param>
    /// <param name="title">Optional title to log.</param>
    public delegate void ScriptEventHander(string str, string title);
}
