/*
 * A serializable pair of two strings, a label and a value, each kept in a private field behind a
 * plain property; the parameterless constructor leaves both null.
 */
using System;

namespace WebServices.AddIn
{
    [Serializable]
    public class LabelValuePair
    {
        private string _label;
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

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
