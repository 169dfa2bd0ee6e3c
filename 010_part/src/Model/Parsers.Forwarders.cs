// Names the parsers (DeclarationParser, ExpressionParser2, ResolutionRules) call on the core
// model, forwarding to the members that hold the same thing.
namespace CoreModel
{
    public abstract partial class TypeReference
    {
        /// <summary>
        /// A nested type by the visibility names DeclarationParser gives the lookup: All sees every
        /// nested type (as code of the type itself does), any other a plain lookup.
        /// </summary>
        public TypeReference GetNestedClass(MemberVisibility visibility, string name)
        {
            return GetNestedClass(visibility == MemberVisibility.All ? TypeFindMethodsMask.SameType : TypeFindMethodsMask.None, name);
        }

        /// <summary>An enum's underlying type: the type of its instance field value__ (null for no enum).</summary>
        public TypeReference EnumBaseType
        {
            get
            {
                if (!IsEnum) return null;
                FieldSymbol valueField = GetVar(TypeFindMethodsMask.SameType, "VALUE__");
                return valueField == null ? null : valueField.FieldType;
            }
        }
    }

    public abstract partial class IMemberRef
    {
        /// <summary>The member's kind (the same as Kind).</summary>
        public MemberKind MemberKind { get { return Kind; } }
    }

    public abstract partial class ExpressionRef
    {
        /// <summary>The expression this one hangs on (the same as Parent).</summary>
        public ExpressionNode Expression { get { return Parent; } set { Parent = value; } }
    }

    public partial class ArrayType
    {
        /// <summary>The element type (the same as ElementType).</summary>
        public TypeReference ItemType { get { return ElementType; } }
    }

    public static class SourceLocationPositions
    {
        extension(SourceLocation location)
        {
            /// <summary>The file position a location stands for (a position itself, or a node's, type's, member's, ancestor list's or syntax element's).</summary>
            public SourcePosition Position
            {
                get
                {
                    SourcePosition position = location as SourcePosition;
                    if (position != null) return position;
                    if (location is ExpressionNode) return ((ExpressionNode)location).Position;
                    if (location is TypeReference) return ((TypeReference)location).Position;
                    if (location is MemberDefinition) return ((MemberDefinition)location).Position;
                    if (location is CodeModel.ElementBase2) return ((CodeModel.ElementBase2)location).Position;
                    if (location is Prirara.Compiler.ScopeBlock) return ((Prirara.Compiler.ScopeBlock)location).Span;
                    if (location is Prirara.Compiler.ElementBase) return ((Prirara.Compiler.ElementBase)location).Span;
                    return null;
                }
            }

            /// <summary>The same as Position, as DeclarationParser names it.</summary>
            public SourcePosition Span { get { return location.Position; } }
        }
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>How the argument's value is passed (the same as MethodKind; Copy for a copied value type).</summary>
        public CoreModel.MethodKind CopyKind { get { return MethodKind; } set { MethodKind = value; } }
    }
}

namespace CoreModel
{
    public abstract partial class ValidatorBase
    {
        /// <summary>Whether a value of type source may be used where target is expected (IsCompatibleWith).</summary>
        public bool IsCompatible(TypeReference target, TypeReference source)
        {
            return IsCompatibleWith(target, source);
        }
    }

    public partial class ArrayExpression
    {
        /// <summary>The list holds ranges (a..b), as FrontEnd/ExpressionParser.cs marks it.</summary>
        public bool HasRanges { get; set; }
    }

    public partial class BinaryNode
    {
        /// <summary>The first operand (the same as Left), where ExpressionParser2 points a statement's error.</summary>
        public ExpressionNode Operand { get { return Left; } set { Left = value; } }
    }

    public partial class CallNode
    {
        /// <summary>The element type of the array a CallKind.NewArray call creates.</summary>
        public TypeReference ArrayItemType { get; set; }
    }
}

/// <summary>A parameter list owns the attributes of its method's result (ValidateAttributes' member).</summary>
public sealed partial class ItemList : CoreModel.SymbolOwner
{
    CoreModel.MemberKind CoreModel.SymbolOwner.Accessibility { get { return Kind; } }
    string CoreModel.SymbolOwner.NameWithCase { get { return Text; } }
}

namespace CoreModel
{
    /// <summary>
    /// new X...: the head of a creation chain (Next holds the created type's name parts, Expression
    /// a target already resolved); the printer shows it as "new ", the resolver
    /// (PriraraCompiler.RoslynExpressions) resolves the name with static-only rules.
    /// </summary>
    public sealed class DelegateReference : Prirara.Compiler.TypedExpression
    {
        public override ValueKind ValueKind { get { return ValueKind.New; } }
    }
}

namespace CoreModel
{
    public partial class MethodDefinition
    {
        /// <summary>
        /// The object the body of a declared method goes onto when it is not the declaration
        /// itself: an iterator's MoveNext in its closure class (IteratorBody), or the metaclass
        /// method a class method's stub calls (LinkedMethod); null for any other method.
        /// </summary>
        public MethodDefinition Implementation { get { return IteratorBody ?? LinkedMethod; } }

        /// <summary>What marks the method external already: the method itself once IsExternal is set, else null (a second "external" is a duplicate).</summary>
        public object ExternalInfo { get { return IsExternal ? this : null; } }

        private IteratorInfo iterator;

        /// <summary>What the parser keeps of an iterator method (one with a ClosureClass): its yields; null when the method is no iterator.</summary>
        public IteratorInfo Iterator
        {
            get
            {
                if (ClosureClass == null) return null;
                if (iterator == null) iterator = new IteratorInfo(this);
                return iterator;
            }
        }
    }

    public partial class ClassSymbol
    {
        private System.Collections.Generic.List<Prirara.Compiler.ScopeBlock> ancestors;

        /// <summary>Visible from other units: declared in a unit's interface section (InInterfaceSection), or imported from an assembly (IsExternal).</summary>
        public bool IsLocal { get { return InInterfaceSection || IsExternal; } }

        /// <summary>The ancestor lists written for the class, each with its place and the types it names (ParserType's delegate gets System.MulticastDelegate).</summary>
        public System.Collections.Generic.List<Prirara.Compiler.ScopeBlock> Ancestors
        {
            get
            {
                if (ancestors == null) ancestors = new System.Collections.Generic.List<Prirara.Compiler.ScopeBlock>();
                return ancestors;
            }
        }

    }

    /// <summary>An iterator method as its body's yield statements are parsed: the method (Owner) and its yields in source order.</summary>
    public sealed class IteratorInfo
    {
        private readonly System.Collections.Generic.List<global::YieldStatement> yieldStatements = new System.Collections.Generic.List<global::YieldStatement>();

        private readonly MethodDefinition method;

        public IteratorInfo(MethodDefinition method)
        {
            this.method = method;
        }

        /// <summary>
        /// The iterator method as declared: once rewritten, the one of the enumerator's outer class
        /// whose IteratorBody is this MoveNext. When its Signature has an ElementType, each yield gives
        /// the enumerator's @Current type (that element type in the enumerator's own type parameters).
        /// </summary>
        public MethodDefinition Owner
        {
            get
            {
                ClassSymbol outer = method.ClosureClass.NestedIn as ClassSymbol;
                for (int i = 0; outer != null && i < outer.MethodCount; i++)
                    if (outer.GetMethod(i).IteratorBody == method) return outer.GetMethod(i);
                return method;
            }
        }

        public System.Collections.Generic.List<global::YieldStatement> YieldStatements { get { return yieldStatements; } }
    }

    public partial class FieldSymbol
    {
        /// <summary>The field's name is special (SpecialName; an enum's value__ is).</summary>
        public bool IsSpecialName { get; set; }

        /// <summary>SpecialName as ParserType marks it.</summary>
        public bool Sealed { get { return IsSpecialName; } set { IsSpecialName = value; } }

        /// <summary>The runtime treats the name as special too (RTSpecialName; an enum's value__), as ParserType marks it.</summary>
        public bool Virtual { get { return IsRuntimeSpecialName; } set { IsRuntimeSpecialName = value; } }
        public bool IsRuntimeSpecialName { get; set; }
    }

    public partial class CallNode
    {
        /// <summary>A constructor called on self itself, not an inherited one (IsInherited).</summary>
        public bool IsImplicitSelf { get { return !IsInherited; } }
    }

    public partial class ExpressionNode
    {
        /// <summary>A constant value (a literal or a folded constant).</summary>
        public bool IsConstantExpression { get { return ValueKind == ValueKind.Constant; } }
    }

    public partial class ConditionalExpression
    {
        /// <summary>The boolean and/or this conditional was rewritten from (OriginalExpression); an expression tree shows that instead.</summary>
        public ExpressionNode FoldedValue { get { return OriginalExpression; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>The type a nil-safe access gives (DeclaredType): the member's type made nullable when it is a value type.</summary>
        public TypeReference NullableResultType { get { return DeclaredType; } set { DeclaredType = value; } }
    }

    public partial class FieldAccessExpression
    {
        /// <summary>The type of the value read, as the parser gives it for a constant's backing field (the field's type).</summary>
        public TypeReference DeclaredType { get; set; }
    }

    public partial class ResolutionContext
    {
        /// <summary>The type self has where no method is current: the current type's own (SelfType).</summary>
        public TypeReference DefaultSelfType { get { return CurrentType == null ? null : CurrentType.SelfType; } }
    }
}

namespace CodeModel
{
    public partial class ArgumentItem
    {
        /// <summary>
        /// The item is held as a typed reference to its value (MethodKind Copy, as ExpressionPumper
        /// reads it): a with over a record works on the record itself. Otherwise it is a plain
        /// local (the expression tree's parameter nodes).
        /// </summary>
        public bool IsByReference
        {
            get { return MethodKind == CoreModel.MethodKind.Copy; }
            set { MethodKind = value ? CoreModel.MethodKind.Copy : CoreModel.MethodKind.Synchronous; }
        }

        /// <summary>Names are looked up on the value itself (IsByReference).</summary>
        public bool IsIndirect { get { return IsByReference; } }
    }
}

/// <summary>The element type of a sequence result (an iterator's: the result's first type argument; null for none).</summary>
public sealed partial class ItemList
{
    public CoreModel.TypeReference ElementType
    {
        get
        {
            CoreModel.GenericInstance result = ResultType as CoreModel.GenericInstance;
            return result == null || result.TypeArguments.Count == 0 ? null : result.TypeArguments[0];
        }
    }
}

/// <summary>
/// What the parsers read on the member being compiled (ScopeContext.CurrentMember/Member),
/// answered by the kinds of member that are one.
/// </summary>
public static class DisplayContextParsers
{
    extension(CoreModel.DisplayContext context)
    {
        /// <summary>The member's parameter list: a method's or property's Parameters, a type-parameter list's Declaration, a container's Scope.</summary>
        public global::ItemList Parameters
        {
            get
            {
                CoreModel.MethodDefinition method = context as CoreModel.MethodDefinition;
                if (method != null) return method.Parameters;
                Prirara.Compiler.PropertyDefinition property = context as Prirara.Compiler.PropertyDefinition;
                if (property != null) return property.Parameters;
                Prirara.Compiler.StatementList list = context as Prirara.Compiler.StatementList;
                if (list != null && list.Declaration != null) return list.Declaration;
                global::ClassContainer container = context as global::ClassContainer;
                global::ItemList parameters = container == null ? null : container.Scope;
                // A member with no parameter list of its own (a type's parameter list, a container)
                // has none to look a name up in.
                return parameters ?? new global::ItemList(null);
            }
        }

        /// <summary>The member's signature (its parameter list with the result type).</summary>
        public global::ItemList Signature { get { return context.Parameters; } }

        /// <summary>A method declared unsafe; no other member is.</summary>
        public bool IsUnsafe
        {
            get
            {
                CoreModel.MethodDefinition method = context as CoreModel.MethodDefinition;
                return method != null && method.IsUnsafe;
            }
        }

        /// <summary>Code of the member may use unsafe constructs (IsUnsafe).</summary>
        public bool AllowsUnsafe { get { return context.IsUnsafe; } }

        /// <summary>What kind of member it is (Kind).</summary>
        public CoreModel.MemberKind Accessibility { get { return context.Kind; } }
    }
}

namespace CoreModel
{
    // The element types DeclarationParser.SubstituteTypeParameters rewrites in place (its
    // SetType, PointerType and WrappedType): the element a pointer, a set or a nullable wraps.
    public abstract partial class ArrayTypeBase
    {
        public TypeReference TargetType { get { return ElementType; } set { elementType = value; } }
    }

    public partial class NullableType
    {
        public TypeReference InnerType { get { return UnderlyingType; } set { UnderlyingType = value; } }
    }
}

namespace BranoMex.Prirara.Compiler
{
    public partial class OrdinalTypeElement
    {
        /// <summary>The set's element type (DeclaredType).</summary>
        public CoreModel.TypeReference TargetType { get { return DeclaredType; } set { DeclaredType = value; } }
    }
}
