// The names the member and type builders (MemberBuilder, FutureBridgeBuilder, SetTypeEmitter,
// MetaClassBuilder) read the model's members under; each forwards to the member named.
namespace CodeModel
{
    public abstract partial class ElementBase2
    {
        /// <summary>The statement's place in the source (the same as Position).</summary>
        public CoreModel.SourcePosition Location { get { return Position; } }
    }
}

namespace CoreModel
{
    public partial class MethodList
    {
        public MethodSymbol At(int index) { return GetItem(index); }
    }

    public partial class CallNode
    {
        /// <summary>How the method is called (the same as Kind).</summary>
        public CallKind CallKind { get { return Kind; } set { Kind = value; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The method's result (the same as Result).</summary>
        public ParameterSymbol ResultParameter { get { return Result; } }
    }
}

namespace CoreModel
{
    public partial class FieldSymbol
    {
        /// <summary>
        /// A mark the compiler sets on the fields it generates (an iterator's state, the metaclass
        /// instance, an invariant's flag) beside their IsStatic; not the static flag.
        /// </summary>
        public bool Static { get; set; }
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>A class (static) method (the same as IsStatic).</summary>
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }
}

namespace CoreModel
{
    public partial class ClassSymbol
    {
        /// <summary>A new field of the class (the same as CreateField).</summary>
        public FieldSymbol AddField() { return CreateField(); }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The parameter's type (the same as Type), as FieldSymbol.Sig is a field's.</summary>
        public TypeReference Sig { get { return Type; } set { Type = value; } }
    }

    public partial class FieldAccessExpression
    {
        /// <summary>The type that holds the static field (the same as Type).</summary>
        public TypeReference OwnerType { get { return Type; } set { Type = value; } }
    }
}

namespace CoreModel
{
    public partial class MethodSymbol
    {
        public int GenericCount { get { return GenericParameterCount; } }
    }

    public partial class TypeReference
    {
        public int GenericCount { get { return GenericParameterCount; } }
    }
}

namespace BranoMex.Prirara.Compiler
{
    using CoreModel;

    /// <summary>SetTypeEmitter's names for a set type's bounds and element type.</summary>
    public partial class OrdinalTypeElement
    {
        /// <summary>The low bound expression (the same as StartLocation).</summary>
        public ExpressionNode Min { get { return StartLocation; } set { StartLocation = value; } }

        /// <summary>The high bound expression (the same as EndLocation).</summary>
        public ExpressionNode Max { get { return EndLocation; } set { EndLocation = value; } }

        /// <summary>The element type (the same as DeclaredType, which SetType reads).</summary>
        public TypeReference ElementType { get { return DeclaredType; } set { DeclaredType = value; } }
    }
}

// ItemList and SymbolDefinition (global namespace / CodeModel): FutureBridgeBuilder's names.
public sealed partial class ItemList
{
    /// <summary>FutureBridgeBuilder's name for AddItem(name, upperName, type, mode): a new local or parameter.</summary>
    public CodeModel.SymbolDefinition Declare(string name, string upperName, CoreModel.TypeReference type, CoreModel.ParameterMode mode)
    {
        return AddItem(name, upperName, type, mode);
    }

    /// <summary>Adds a local the caller made (SetTypeEmitter names it with Define afterwards).</summary>
    public CodeModel.SymbolDefinition Add(CodeModel.SymbolDefinition item)
    {
        items.Add(item);
        return item;
    }
}

namespace CodeModel
{
    using CoreModel;

    public sealed partial class SymbolDefinition
    {
        /// <summary>A positional symbol of the given names and type, not yet in a list (ItemList.Add takes it).</summary>
        public SymbolDefinition(string name, string upperName, TypeReference type) : this((IAccessibleMember)null)
        {
            Initialize(name, upperName);
            Type = type;
        }

        /// <summary>Names the symbol (the same as Initialize).</summary>
        public void Define(string name, string upperName) { Initialize(name, upperName); }
    }
}

namespace CoreModel
{
    public partial class MethodDefinition
    {
        /// <summary>The method's locals (the same as Locals; Parsers.Names.cs calls them LocalVariables).</summary>
        public ItemList Variables { get { return Locals; } }
    }


    public partial class SourcePosition
    {
        /// <summary>The source file (the same as File).</summary>
        public string FileName { get { return File; } set { File = value; } }
    }
}

namespace CoreModel
{
    public partial class TypeReference
    {
        /// <summary>The default (indexed) property's name (the same as GetDefaultPropertyName()).</summary>
        public string DefaultPropertyName { get { return GetDefaultPropertyName(); } }
    }
}

namespace CoreModel
{
    public partial class CallNode
    {
        /// <summary>The call's result type (the same as ResolvedType), as SetTypeEmitter sets it.</summary>
        public TypeReference ValueType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class MethodCallNode
    {
        /// <summary>The type the method is taken from (the same as InstanceType), as FutureBridgeBuilder sets it.</summary>
        public TypeReference Type { get { return InstanceType; } set { InstanceType = value; } }
    }
}

namespace CoreModel
{
    public partial class ConditionalExpression
    {
        /// <summary>The if-expression's type (the same as Type).</summary>
        public TypeReference ResultType { get { return Type; } set { Type = value; } }
    }
}

namespace CoreModel
{
    public partial class MethodCallNode
    {
        /// <summary>The method's name as written (the same as MethodName).</summary>
        public string SourceName { get { return MethodName; } }

        /// <summary>The method's name upper-cased, the lookup key (Helpers.ToUpperFast of MethodName).</summary>
        public string UpperName { get { return MethodName == null ? null : Helpers.ToUpperFast(MethodName); } }
    }
}

namespace Prirara.Compiler
{
    using CoreModel;

    /// <summary>MemberBuilder's names for a property's access and class (static) flag.</summary>
    public sealed partial class PropertyDefinition
    {
        /// <summary>The property's access (the same as Accessibility).</summary>
        public AccessLevel Visibility { get { return Accessibility; } set { Accessibility = value; } }

        /// <summary>A class (static) property (the same as IsStatic).</summary>
        public bool IsClassMember { get { return IsStatic; } set { IsStatic = value; } }
    }
}
