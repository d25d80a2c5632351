namespace WebServices.AddIn
{
    /// <summary>
    /// This interface implements methods that are called in a Topic context,
    /// used to retrieve data, log and call scripts.
    /// </summary>
    public interface ITopicWrapper
    {
        /// <summary>
        /// returns a custom property from a given topic
        /// </summary>
        /// <param name="paramName">custom property name</param>
        /// <returns>Value of custom property or empty or NULL, if it doesn't exist</returns>
        string GetCustomProperty(string paramName);

        /// <summary>
        /// Returns the XSLT of the topic's template.
        /// </summary>
        string GetTemplateXslt();
        /// <summary>
        /// Runs a user script method in the topic's context and returns its string result.
        /// </summary>
        string CallScriptMethod(WebServices.AddIn.Scripting.MethodCallScriptProxy scriptMethod);
        /// <summary>
        /// Attributes persist with the topic, unlike the property bag.
        /// </summary>
        void SaveToAttributes(string name, string value);
        string GetFromAttributes(string name);
        void Log(string str);
        void SetPropertyBag(string key, string value);
        string GetPropertyBag(string key);
        string GetTopicId();
    }
}
