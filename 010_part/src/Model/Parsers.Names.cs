namespace CoreModel
{
    // The names the parsers (DeclarationParser, ParserType, ExpressionParser2, ResolutionRules,
    // ParseHelpers, SpecialFunctions) read the model under; each forwards to the member the other
    // files name.
    public abstract partial class TypeReference
    {
        /// <summary>The unit (FrontEnd's Session) the type is declared in (Session).</summary>
        public object Unit { get { return Session; } set { Session = value; } }

        /// <summary>Declared with the public modifier (type X = public class ...); a public type must be declared in the interface section.</summary>
        public bool DeclaredPublic { get; set; }

        /// <summary>Declared sealed (IsSealed).</summary>
        public bool SealedFlag { get { return IsSealed; } set { IsSealed = value; } }

        /// <summary>Declared in a unit's interface section.</summary>
        public bool InInterfaceSection { get; set; }

        public string UpperName { get { return Helpers.ToUpperFast(Name); } }

        /// <summary>The type's primitive kind code (TypeCode: 1 Boolean, 13 String, ...).</summary>
        public int PrimitiveCode { get { return TypeCode; } }

        /// <summary>The type's attribute list (CustomAttributes).</summary>
        public AttributeList Attributes { get { return CustomAttributes; } set { CustomAttributes = value; } }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>The unit (FrontEnd's Session) the member is declared in (Session).</summary>
        public object Unit { get { return Session; } set { Session = value; } }
    }

    public partial class MethodDefinition
    {
        /// <summary>The class that declares the method (DeclaringType); set, the method moves among its members (MetaClassBuilder moves a class method onto the metaclass).</summary>
        public ClassSymbol DeclaringClass { get { return DeclaringType as ClassSymbol; } set { if (DeclaringClass != null) DeclaringClass.RemoveMethod(this); DeclaringType = value; if (value != null) value.AddMember(this); } }

        /// <summary>The method a nested method is declared in (Parent).</summary>
        public MethodDefinition ParentMethod { get { return Parent; } set { Parent = value; } }
        public MethodDefinition Outer { get { return Parent; } }

        /// <summary>The method's local variables (Locals).</summary>
        public ItemList LocalVariables { get { return Locals; } }

        /// <summary>The method's place in the source (Position).</summary>
        public SourcePosition Span { get { return Position; } }

        /// <summary>The block the parser puts a method's field and variable initializers in, first in its body.</summary>
        public global::BlockNode2 Initialization { get; set; }

        /// <summary>Declared unsafe (may use pointers).</summary>
        public bool IsUnsafe { get; set; }

        /// <summary>The method's generic parameter at index (GetGenericParameter).</summary>
        public BranoMex.Prirara.Compiler.GenericParam GetTypeParameter(int index) { return GetGenericParameter(index) as BranoMex.Prirara.Compiler.GenericParam; }

        /// <summary>Nested methods are declared in the method.</summary>
        public bool HasNestedMethods { get; set; }

        private readonly SourcePosition endLocation = new SourcePosition();

        /// <summary>The place of the method body's end (the parser marks it at the closing end).</summary>
        public SourcePosition EndLocation { get { return endLocation; } }
    }


    public partial class CallNode
    {
        /// <summary>The receiver (Self).</summary>
        public ExpressionNode SelfExpression { get { return Self; } set { Self = value; } }

        /// <summary>How the method is called (Kind).</summary>
        public CallKind Call { get { return Kind; } set { Kind = value; } }

        /// <summary>The name called while Method is not resolved (MemberName) and its key.</summary>
        public string Name { get { return MemberName; } set { MemberName = value; } }
        public string UpperName { get; set; }
        public string NameUpper { get { return UpperName; } set { UpperName = value; } }
    }

    public partial class AttributeList
    {
        /// <summary>The declaration's doc comment (DocComment).</summary>
        public string Documentation { get { return DocComment; } set { DocComment = value; } }

        /// <summary>The declaration's doc comment (DocComment).</summary>
        public string Text { get { return DocComment; } set { DocComment = value; } }

        /// <summary>Where the doc comment stands (Position); set copies the other place.</summary>
        public SourcePosition DocCommentLocation { get { return Position; } set { Position.Assign(value); } }
        public SourcePosition DocumentationLocation { get { return Position; } set { Position.Assign(value); } }
    }

    public partial class EnumTypeElement
    {
        /// <summary>The enum's value__ field, added to its members (CreateField).</summary>
        public FieldSymbol AddValueField() { return CreateField(); }
    }

    public partial class GenericArity
    {
        /// <summary>The number of generic parameters (Value).</summary>
        public int Arity { get { return Value; } }
    }

    public partial class GenericInstance
    {
        /// <summary>The generic type instantiated (GenericType).</summary>
        public TypeReference GenericDefinition { get { return GenericType; } }
        public TypeReference TargetType { get { return GenericType; } set { genericType = value; } }

        /// <summary>The type arguments (TypeArguments; a nullable type's one is the wrapped type).</summary>
        public System.Collections.Generic.List<TypeReference> GenericParameters { get { return TypeArguments; } }
    }

    public partial class ConditionalExpression
    {
        /// <summary>The value when the condition is false (WhenFalse) and when it is true (WhenTrue).</summary>
        public ExpressionNode FalseValue { get { return WhenFalse; } set { WhenFalse = value; } }
        public ExpressionNode TrueValue { get { return WhenTrue; } set { WhenTrue = value; } }
    }

    public partial class ArrayExpression
    {
        /// <summary>The type an open array literal is passed as (Type).</summary>
        public TypeReference DeclaredType { get { return Type; } set { Type = value; } }
    }

    public partial class TypeOfExpression
    {
        /// <summary>The type argument given in unquote&lt;T&gt;(...) (Type).</summary>
        public TypeReference TypeArgument { get { return Type; } set { Type = value; } }
    }

    public partial class AssignmentTarget
    {
        /// <summary>The target's type (ResolvedType).</summary>
        public TypeReference ResultType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class AssignOpNode
    {
        /// <summary>The pointer an indexed pointer access reads through (Target).</summary>
        public ExpressionNode Pointer { get { return Target; } set { Target = value; } }

        /// <summary>The index added to the pointer (Value).</summary>
        public ExpressionNode Offset { get { return Value; } set { Value = value; } }

        /// <summary>The type the access reads (Type).</summary>
        public TypeReference DeclaredType { get { return Type; } set { Type = value; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>Declared partial: its parts may stand in several units.</summary>
        public bool IsPartial { get; set; }

        /// <summary>An extension class (its methods extend another type).</summary>
        public bool IsExtension { get; set; }
    }

    public partial class AspectDeclaration
    {
        /// <summary>The attribute's type (Type).</summary>
        public TypeReference AttributeType { get { return Type; } set { Type = value; } }

        /// <summary>The attribute's place in the source (Position).</summary>
        public SourcePosition Location { get { return Position; } }

        /// <summary>The unit (FrontEnd's Session) the attribute is written in (Session).</summary>
        public object Unit { get { return Session; } set { Session = value; } }
    }

    public partial class ArgumentSlot
    {
        /// <summary>The type the argument is bound to (Type).</summary>
        public TypeReference ExpectedType { get { return Type; } set { Type = value; } }
    }

    public abstract partial class GenericParameterSymbol
    {
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }
    }
}

namespace CodeModel
{
    public abstract partial class ElementBase2
    {
        /// <summary>The statement's place in the source (Position).</summary>
        public CoreModel.SourcePosition Span { get { return Position; } }

        /// <summary>The statement's start (the start of Position).</summary>
        public CoreModel.SourcePosition StartPosition { get { return Position; } set { Position.CopyStartFrom(value); } }

        /// <summary>The comments that precede the statement (the engine's TakeComments).</summary>
        public System.Collections.Generic.List<string> Comments { get; set; }
    }

    public partial class ArgumentItem
    {
        /// <summary>The item's name as the parsers register it (the name CheckDuplicateMember compares).</summary>
        public string DisplayName { get; set; }
    }

    // A parameter carries attributes as a type or member does (CompilerProject.ValidateAttributes' owner).
    public sealed partial class SymbolDefinition : CoreModel.SymbolOwner
    {
        /// <summary>The name as declared (SourceName).</summary>
        public string NameWithCase { get { return SourceName; } }

        /// <summary>The declaration's place (Position).</summary>
        public CoreModel.SourcePosition Span { get { return Position; } }

        /// <summary>A local or parameter the parsers declare (no owning member yet).</summary>
        public SymbolDefinition() : this(null)
        {
        }

        /// <summary>Names the symbol (Initialize: the name as written and its key).</summary>
        public void SetName(string name, string upperName) { Initialize(name, upperName); }

        /// <summary>The variable's declared type (Type).</summary>
        public CoreModel.TypeReference VariableType { get { return Type; } set { Type = value; } }

        /// <summary>The variable is read somewhere (IsReferenced).</summary>
        public bool IsUsed { get { return IsReferenced; } set { IsReferenced = value; } }

        /// <summary>The symbol's key (ResolvedFileName: the resolved upper-case name).</summary>
        public string NameKey { get { return ResolvedFileName; } }

        /// <summary>Marks the variable read (IsReferenced).</summary>
        public void MarkUsed() { IsReferenced = true; }

        /// <summary>Declared const (a const parameter): one that may not be assigned (IsReadOnly).</summary>
        public bool IsConst { get { return IsReadOnly; } set { IsReadOnly = value; } }

        /// <summary>Declared pinned (a pinned local).</summary>
        public bool IsPinned { get; set; }

        /// <summary>Not reported when unused.</summary>
        public bool IsIgnored { get; set; }
    }
}

namespace Prirara.Compiler
{
    public sealed partial class StringExpression
    {
        /// <summary>The argument list a query operator's call carries (CastParser: the lambda of Select, Where, OrderBy...), the next part of its chain as a written call's.</summary>
        public CoreModel.ExpressionNode Argument { get { return Next; } set { Next = value; } }
    }
}

namespace CoreModel
{
    public partial class ConstantValue
    {
        /// <summary>The value as a Boolean (AsBoolean).</summary>
        public bool BooleanValue { get { return AsBoolean; } set { AsBoolean = value; } }
    }
}

public sealed partial class ItemList
{
    /// <summary>A signature's result type (ResultType).</summary>
    public CoreModel.TypeReference ReturnType { get { return ResultType; } set { ResultType = value; } }
}

namespace BranoMex.Prirara.Compiler
{
    public partial class GenericParam
    {
        /// <summary>A new() constraint (SetEmptyPublicCtors).</summary>
        public void SetHasDefaultConstructor(bool value) { SetEmptyPublicCtors(value); }
    }

    public partial class OrdinalTypeElement
    {
        /// <summary>A set type's bounds as written (StartLocation, EndLocation: the low and high expressions).</summary>
        public CoreModel.ExpressionNode LowExpression { get { return StartLocation; } set { StartLocation = value; } }
        public CoreModel.ExpressionNode HighExpression { get { return EndLocation; } set { EndLocation = value; } }
    }

    public partial class ForwardTypeSymbol
    {
        /// <summary>The type the forward name is nested in (Parent) and the scope it was named in (Compiler).</summary>
        public CoreModel.TypeReference OuterType { get { return Parent; } set { Parent = value; } }
        public CoreModel.ResolutionContext Container { get { return Compiler; } set { Compiler = value; } }

        /// <summary>The forward name's place (Position) and the scope it was named in (Compiler).</summary>
        public CoreModel.SourcePosition Location { get { return Position; } }
        public CoreModel.ResolutionContext Context { get { return Compiler; } set { Compiler = value; } }
    }
}
