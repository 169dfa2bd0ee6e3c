/*
 * Small value types for display. PlainValueField marks a property field whose value is not
 * fetched, and the DebugPlaceholder subclasses render fixed text forms for raw text, a named
 * property, braced text and an unknown value.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    /// <summary>
    /// DebugPropertyEnumerator creates this for properties whose getter is missing or needs
    /// arguments, and PropertyInfoEnumerator leaves these out.
    /// </summary>
    internal class PlainValueField : InternalDebugProperty
    {
        public PlainValueField(ParsedExpression de, IDebugField field, PropertyBase parent, IDebugField[] fields) : base(de, field, parent, fields)
        {
        }
    }

    internal class RawTextValue : DebugPlaceholder
    {
        private string text;

        public RawTextValue(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public override string ToString()
        {
            // Raw text shows in double square brackets, so "abc" becomes "[[abc]]".
            return "[[" + text + "]]";
        }
    }

    internal class NamedPropertyValue : DebugPlaceholder
    {
        private IDebugProperty2 property;
        private string name;

        public NamedPropertyValue(string name, IDebugProperty2 property)
        {
            this.name = name;
            this.property = property;
        }

        public IDebugProperty2 Property
        {
            get { return property; }
            set { property = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public override string ToString()
        {
            // Only the name appears in the text; the property is carried for callers.
            return "[" + name + "]";
        }
    }

    internal class BracedValue : DebugPlaceholder
    {
        private string text;

        public BracedValue(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return "{" + text + "}";
        }
    }

    internal class UnknownValue : DebugPlaceholder
    {
        public override string ToString()
        {
            // The unknown-value text comes from the localized resources and is wrapped in braces.
            return "{" + BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEUnknownValue + "}";
        }
    }
}
