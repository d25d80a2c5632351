using System;

namespace WebServices.AddIn
{
    /// <summary>
    /// Label/value pair; the parameterless constructor lets serializers create it.
    /// </summary>
    [Serializable]
    public class LabelValuePair
    {
        private string _key;
        private string _value;

        public LabelValuePair()
        {
        }

        public LabelValuePair(string label, string value)
            : this()
        {
            Label = label;
            Value = value;
        }

        /// <summary>
        /// Stored in the field _key, but serialized by property name as Label.
        /// </summary>
        public string Label
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
