// The names the parsers (DeclarationParser, ExpressionParser2, ParserType) read the statement
// model under (global namespace); each forwards to the member the other files name.

/// <summary>A block's locals, as DeclarationParser's inline var declarations name them (Locals).</summary>
public partial class BlockNode2
{
  public LocalDeclarationList Symbols
  {
    get { return Locals; }
  }
}

/// <summary>yield Value, as ExpressionParser2's yield statement names it (Yielded).</summary>
public partial class YieldStatement
{
  public CoreModel.ExpressionNode Yielded
  {
    get { return Value; }
    set { Value = value; }
  }
}

public partial class ExprNodeF
{
  private readonly CoreModel.SourcePosition endLocation = new CoreModel.SourcePosition();

  /// <summary>Whether the labels are values or types (case x type of ...).</summary>
  public Core.Visibility2 CaseMode { get; set; }

  /// <summary>Where the case statement's closing end stands.</summary>
  public CoreModel.SourcePosition EndLocation
  {
    get { return endLocation; }
  }
}

public partial class LocalDeclaration
{
  private readonly CoreModel.SourcePosition span = new CoreModel.SourcePosition();

  /// <summary>Where the local is declared (the parser copies the name's location in).</summary>
  public CoreModel.SourcePosition Span
  {
    get { return span; }
  }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>The local's declared type, as DeclarationParser's var statements name it (Type).</summary>
        public CoreModel.TypeReference DeclaredType { get { return Type; } set { Type = value; } }

        /// <summary>The upper-cased name lookups compare (NormalizedName).</summary>
        public string UpperName { get { return NormalizedName; } set { NormalizedName = value; } }

        /// <summary>A var ... pinned local, or a with item declared pinned.</summary>
        public bool IsPinned { get; set; }

        /// <summary>A var local's initial value (Value, as a with item's value).</summary>
        public CoreModel.ExpressionNode Initializer { get { return Value; } set { Value = value; } }
    }
}

namespace CoreModel
{
    public partial class BlockNode
    {
        /// <summary>The block expression's value (ResultExpression) and statements (Prelude), as ExpressionParser2 names them.</summary>
        public ExpressionNode Result { get { return ResultExpression; } set { ResultExpression = value; } }
        public CodeModel.ElementBase2 Body { get { return Prelude; } set { Prelude = value; } }
    }
}

namespace Prirara.Compiler
{
    public partial class StatementItem
    {
        /// <summary>A generic parameter's upper-cased name, as ParserType compares it (QualifiedName).</summary>
        public string UpperName { get { return QualifiedName; } }
    }
}

namespace CoreModel
{
    public partial class AttributeList
    {
        /// <summary>The number of attributes (Count).</summary>
        public int ItemCount { get { return Count; } }

        /// <summary>Appends other's attributes (a partial class's later declaration adds its own).</summary>
        public void Merge(AttributeList other)
        {
            for (int i = 0; i < other.Count; i++)
            {
                Add(other[i]);
            }
        }
    }
}

public sealed partial class ItemList
{
    /// <summary>Appends other's items (DeclarationParser shares a method's locals with its declaration).</summary>
    public void AddRange(ItemList other)
    {
        for (int i = 0; i < other.Count; i++)
        {
            items.Add(other[i]);
        }
    }

    public void Clear()
    {
        items.Clear();
    }
}

namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// An old(x) value of a postcondition: the expression (Value) saved at the
    /// method's entry into a local (Target, Target). The rewriter assigns each one first in the body
    /// (MethodContracts.OldValues).
    /// </summary>
    public class ConstantCacheEntry : AssignNode
    {
        public ConstantCacheEntry() : base(null)
        {
        }
    }

    public partial class MethodDefinition
    {
        /// <summary>The body reads the method's result variable (ResolutionRules marks it where Result is used).</summary>
        public bool UsesResult { get; set; }

        /// <summary>The class the iterator is rewritten into (ClosureClass), as DeclarationParser names it.</summary>
        public ClassSymbol IteratorClass { get { return ClosureClass; } }

        /// <summary>
        /// The calls of this nested method that the parser bound (ResolutionRules: each with
        /// the calling method as Owner); the project reprocesses them once the bodies are checked
        /// (CompilerProject.ProcessMemberChanges).
        /// </summary>
        public List<Prirara.Compiler.ResolvedReference> References { get; set; }
    }
}

namespace CoreModel
{
    /// <summary>
    /// inherited X: the head of a member chain whose lookup starts at the current type's parent
    /// (Next is the rest of the chain; the printer shows it as "inherited ").
    /// </summary>
    public sealed class ThisReference : Prirara.Compiler.TypedExpression
    {
        public override ValueKind ValueKind { get { return ValueKind.Inherited; } }
    }
}

namespace CoreModel
{
    public partial class ArgumentList
    {
        /// <summary>The call's generic arguments (GenericArguments), as SpecialFunctions names them.</summary>
        public System.Collections.Generic.List<TypeReference> InnerList { get { return GenericArguments; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>The index-th method the class declares (GetMethod), as ParserType names it.</summary>
        public MethodDefinition MethodAt(int index) { return GetMethod(index); }

        /// <summary>The global class's own attributes (Attributes), where "global:" attribute sections go (ParseHelpers).</summary>
        public AttributeList GlobalAttributes { get { return Attributes; } set { Attributes = value; } }

        /// <summary>A new constructor of the class (CreateMethod, of kind Constructor; a delegate's .ctor).</summary>
        public MethodDefinition AddConstructor()
        {
            MethodDefinition method = CreateMethod();
            method.MethodKind = MethodKind2.Constructor;
            return method;
        }
    }
}

/// <summary>The bound name (Name: the upper-cased name), as ParseHelpers' duplicate check reads it.</summary>
public partial class NamedValue
{
  public string Identifier
  {
    get { return Name; }
  }
}

namespace CoreModel
{
    public partial class ConstantValue
    {
        /// <summary>Both values are equal (IsEqual; it throws on values that do not compare).</summary>
        public bool ValueEquals(ConstantValue other) { return IsEqual(other); }

        /// <summary>Written as a literal in the source (ExpressionParser2 marks its conditions' and calls' constant arguments).</summary>
        public bool IsLiteral { get; set; }
    }
}

namespace CoreModel
{
    public abstract partial class TypeReference
    {
        /// <summary>A class declared abstract (ClassSymbol's AbstractFlag); ParserType compares a partial class's declarations.</summary>
        public bool IsAbstract { get { ClassSymbol type = this as ClassSymbol; return type != null && type.AbstractFlag; } }
    }

    public partial class TypeLinkDefinition
    {
        /// <summary>
        /// A metaclass link declared in an interface section: it still points at the target type,
        /// and the metaclass is built when the link is resolved (the sealed-link flag, which
        /// LinkIsClassRef reports to CompilerProject.ResolveTypeReference).
        /// </summary>
        public bool IsDeferred { get { return IsSealedLink; } set { IsSealedLink = value; } }
    }

    public partial class ModifiedType
    {
        /// <summary>An untyped parameter (no ': type'): Object modified by Void (DeclarationParser).</summary>
        public bool IsUntyped { get; set; }
    }
}

namespace CoreModel
{
    public partial class MethodSymbol
    {
        /// <summary>Constructor, destructor, operator or plain method (MethodKind), as ExpressionParser2 names it.</summary>
        public MethodKind2 Role { get { return MethodKind; } set { MethodKind = value; } }

        /// <summary>
        /// The symbols of the method's System.Diagnostics.ConditionalAttribute marks, joined by '|'
        /// (as a type's ConditionalSymbols); "" when it has none. ParseHelpers.TryBindDependencies
        /// keeps a call only where one of them is defined.
        /// </summary>
        public string Conditions
        {
            get { return TypeReference.JoinConditionalSymbols(AttributeCount, GetScope); }
        }
    }

    public partial class CallNode
    {
        /// <summary>Called with virtual dispatch (Kind is Virtual).</summary>
        public bool IsVirtual { get { return Kind == CallKind.Virtual; } }
    }
}

namespace CodeModel
{
    public sealed partial class TypeSymbol
    {
        /// <summary>The anonymous method's index-th parameter (MemberList[index]), as CastParser reads it.</summary>
        public SymbolDefinition GetMember(int index) { return MemberList[index]; }
    }
}
