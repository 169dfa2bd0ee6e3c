using System.Collections.Generic;

namespace CoreModel
{
    /// <summary>
    /// An attribute applied in source is the custom attribute of its element: the model's
    /// CustomAttribute readers get its type, arguments and named arguments from it.
    /// </summary>
    public partial class AspectDeclaration : CustomAttribute
    {
        public override TypeReference GetAttributeType() { return Type ?? ImplementationType; }

        public override ExpressionNode GetArgument(int index) { return Arguments[index].Expression; }

        public override int NamedParamValuesCount { get { return NamedArguments.Count; } }
        public override ExpressionNode GetNamedParamValue(int index) { return NamedArguments[index].Value; }
        public override string GetNamedParamName(int index) { return NamedArguments[index].RawName; }
    }

    public partial class AttributeList
    {
        /// <summary>Appends a new, empty attribute (the parser and the aspects fill it in).</summary>
        public AspectDeclaration Add()
        {
            AspectDeclaration result = new AspectDeclaration();
            items.Add(result);
            return result;
        }

        /// <summary>The aspects among the attributes, in order (the back end hands them on after the plain attributes).</summary>
        public List<AspectDeclaration> Aspects
        {
            get
            {
                List<AspectDeclaration> result = new List<AspectDeclaration>();
                foreach (AspectDeclaration attribute in items)
                {
                    if (attribute.IsAspect())
                    {
                        result.Add(attribute);
                    }
                }
                return result;
            }
        }
    }

    public partial class NamedArgumentList
    {
        /// <summary>The argument whose name, in upper case, is upperName; null when there is none.</summary>
        public NamedArgument Find(string upperName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Helpers.ToUpperFast(this[i].RawName) == upperName)
                {
                    return this[i];
                }
            }
            return null;
        }
    }
}
