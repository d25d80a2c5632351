using System;
using System.Runtime.InteropServices;

namespace WebServices.AddIn
{
    /// <summary>
    /// One template parameter. Type is "string", "int", "date" or "bool"; IsDefault marks the
    /// search-text parameter; a visible parameter is kept in the topic's custom properties, the
    /// others in hidden topic attributes.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class Parameter
    {
        public String Name;
        public String Value;
        public String Type;
        public bool IsDefault;
        public bool VisibleInCustomProperties;
    }
}
