namespace CoreModel
{
    /// <summary>An attribute applied to a symbol, as the code model (009) hands it out (GetAttributeAt).</summary>
    public interface IAttributeInfo
    {
    }

    /// <summary>The attributes applied to a symbol, made on first use by the code model's element that owns them.</summary>
    public class AttributeCollection : System.Collections.Generic.List<IAttributeInfo>
    {
    }

    /// <summary>
    /// What the code model (009) reads on a parameter beyond the compiler's own: its parameter
    /// elements answer from their nodes; the compiler's parameters name no owner or attributes.
    /// </summary>
    public partial class ParameterSymbol
    {
        /// <summary>The member the parameter belongs to, as the code model holds it.</summary>
        public virtual ICodeNode Owner { get { return null; } }

        /// <summary>The attributes written on the parameter, as the code model holds them.</summary>
        public virtual AttributeCollection Attributes { get { return null; } }
    }

    public partial class TypeReference
    {
        /// <summary>The referenced assembly the type comes from (Module), as the editor navigates into it; null for a type of the source being edited.</summary>
        public string AssemblyName
        {
            get { return string.IsNullOrEmpty(Module) ? null : Module; }
        }
    }
}

namespace BranoMex.Prirara.TokenWrapper
{
    public partial class TokenItem
    {
        /// <summary>The column the token starts at (StartColumn): where the editor's keyword states put their insertion.</summary>
        public int Position
        {
            get { return StartColumn; }
        }

        /// <summary>The editor's colour item for the token (its Type, Keyword .. Operator = items 1 .. 7 the language service registers in that order); 0, plain text, for the other types.</summary>
        public int ColorAttribute
        {
            get { return Type >= TokenType.Keyword && Type <= TokenType.Operator ? (int)Type : 0; }
        }
    }
}
