using System.Collections.Generic;

namespace CoreModel
{
    /// <summary>
    /// The named arguments of a custom attribute (fields and properties set by name), read by the
    /// Visual Studio code model (012's AttributeElement) after the positional ones.
    /// </summary>
    public partial class CustomAttribute
    {
        private readonly List<NamedArgument> namedArguments = new List<NamedArgument>();

        public virtual int NamedParamValuesCount { get { return namedArguments.Count; } }
        public virtual ExpressionNode GetNamedParamValue(int index) { return namedArguments[index].Value; }
        public virtual string GetNamedParamName(int index) { return namedArguments[index].RawName; }
        public void AddNamedArgument(NamedArgument argument) { namedArguments.Add(argument); }
    }
}
