namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// The kind of an expression node, as the resolver switches on it.
    /// </summary>
    public enum ValueKind
    {
        Constant, Nil, Self, Result, Local, Argument, OutArgument, ParameterReference,
        Parenthesized, TypeOf, TypeName, TypeCheck, CollectionLiteral, InlineArray, NewArray,
        Assignment, AssignOperator, AnonymousField, AnonymousMethod, Statement, CharLiteral,
        CharCode, IntegerLiteral, Ordinal, MethodAddress, AddressOf, Dereference, Wrapped,
        ArrayIndex, Conditional, FieldAccess, MemberAccess, Unary, Binary, Call, Range,
        NullableValue, FuncValue, PointerValue, ConvertibleValue,
        Array, String, Lambda, Cast, Null, LocalVariable, Parameter, Index, Return,
        EventAccess, Indexer,
        // x in [a, b] (Prirara.Compiler.MemberAccessExpression: Target, Member)
        In,
        // the capture analysis' marker of a value that ends an anonymous method's closure chain
        AnonymousMethodDeadEnd,
        // Kinds of their own for the code model's nodes that shared another node's kind: a named
        // constant (Prirara.Compiler.ConstantValue), methodof (CallExpression), fieldof
        // (AssignmentExpression), a chained comparison a < b < c (ConditionalExpression2); the
        // printer's parts of a member chain (inherited, new, new class).
        NamedConstant, MethodOf, FieldOf, ChainedComparison, Inherited, New, NewClass,

        // The kinds the IDE code model (009) gives its evaluated values (it names this enum
        // ItemKind): what a resolved item stands for, Unresolved, Invalid and Error when it is none.
        Invalid, AnnotationName, AnnotationValue, Anonymous, AttributeValue,
        CallableSelectorExpression, ClassReference, ConversionExpression, Error, Event, Expression,
        ExpressionValue, ExtendedTypeExpression, ImplicitSelectorExpression, InheritedExpression,
        Method, MethodGroup, Unresolved, tyAnonymousMethod, tyError,
        tyMetaType, tyNull,

        // a future's deferred value (ClosureExpression)
        Future,
        // ExpressionPumper's (App/Codegen) case labels, each the kind of the node class its case
        // casts to.
        ᘊ = Statement, ᘑ = AddressOf, ᘒ = Dereference, ᘐ = AssignOperator, ᘆ = NullableValue,
        ᘀ = InlineArray, ᗼ = Wrapped, ᘏ = Parameter, ᘖ = MethodOf, ᘗ = FieldOf, ᘘ = Index,
        ᘁ = NewArray, ᘈ = MethodAddress, ᘉ = OutArgument, ᗻ = Return, ᘅ = Nil, ᗽ = Unary,
        ጞ = Binary, ᒆ = Call, ᘋ = FieldAccess, ᘂ = MemberAccess, ᘌ = ArrayIndex, ᘍ = In,
        ᘄ = Local, ᘇ = Argument, ᘚ = ParameterReference, ᘟ = Assignment, ᘢ = CollectionLiteral,
        ᘔ = AnonymousField,
        // MemberResolver3's name for the kind of an AssignmentTarget
        AssignmentTarget = Assignment, MethodReference = MethodAddress, Name = String,
        // (an alias stands after the plain members: a member written after it would take its value + 1)
        Between = ChainedComparison,
        // the parsers' names: a block-valued expression (BlockNode), an anonymous method (TypeSymbol)
        Block = Statement, Closure = AnonymousMethod, AnonymousType = AnonymousMethod,
        // the code generator's names (MainCode, ILMethods, ExpressionEmitter, ExpressionPumper)
        Field = FieldAccess, FieldRef = FieldAccess, LocalRef = Local, ParamRef = ParameterReference,
        Wrapper = Wrapped, Const = AddressOf, Literal = Nil, ArrayLiteral = InlineArray, ByRef = OutArgument,
        ඨ = Constant, ᘃ = Conditional, Փ = Self, ৼ = Type, ᇥ = Result, ᗾ = ChainedComparison,
        // an identifier (the chain's name node, StringExpression)
        Identifier = String,
        // ExpressionVerifier's case labels, each the kind of the node class its case casts to
        // (sizeof is Prirara.Compiler.ReturnExpression, as CompilerHost reads it)
        SizeOf = Return, Composite = CollectionLiteral, ArrayAccess = NewArray, FieldReference = MemberAccess,
        SelfReference = Self, Ternary = ChainedComparison, Arguments = ArrayIndex, BinaryOperation = Binary,
        Typed = Assignment, ByReference = OutArgument,
        // the expression-tree converter's (EmitNode): a static field read, default(T), a type named
        // as a value; the parsers' nil-safe access (x?.y, x:y) is its AssignmentTarget
        StaticField = FieldAccess, Default = NullableValue, TypeExpression = TypeName, NilSafeAccess = Assignment,
        // the parsers': an async statement is its ClosureExpression (IsAsync), a future's kind
        Async = Future,
        // the parsers': an await expression (no node has it yet: the parser takes no await)
        Await = Future + 1,
        // a namespace name before a member (MemberResolver2 places a call after it at the token;
        // no node has this kind yet)
        Namespace,
        // a type named as a value (LocalVariableExpression's kind; the resolvers, MemberBuilder
        // and the intrinsics test it under this name)
        Type = TypeName,
        // the parsers', the aspect host's and the code generator's name for the same kind; 009's
        // evaluated type value (TypeValue) reports it too
        TypeReference = TypeName,
        // ExpressionPumper's: unquote<T>(...) (TypeOfExpression; rejected outside an expression
        // tree), an anonymous method (CodeModel.TypeSymbol: its BaseType is emitted); ILMethods':
        // a receiver with no home of its own (a call's result, stored in a temporary)
        ᘣ = TypeOf, ᘙ = AnonymousMethod, Computed = Call,
    }

    // FrontEnd/ExpressionParser.cs and FrontEnd/IteratorRewriter.cs set some kinds by number: Normal 0, Constructor 2, PropertyGetter 6
    public enum CallKind
    {
        Normal,
        Virtual,
        Constructor,
        Static,
        DelegateConstruction,
        Direct,
        PropertyGetter,
        Lifted,
        // a property or event accessor call, an extension method call (the files' other names
        // for these are aliases)
        PropertySetter, EventAdd, EventRemove, Extension,
        // the code generator's name for a constructor call that creates the object
        NewObject = Constructor, Create = Constructor,
        // the aspect host's names (CompilerHost): an object creation, a plain call
        ObjectInitializer = Constructor, Procedure = Normal,
        // LambdaRewriter's: the display class's constructor call
        Ꮔ = Constructor,
        // MemberResolver3's: a property read, a method call
        Property = PropertyGetter,
        PropertyGet = PropertyGetter, GetProperty = PropertyGetter,
        PropertySet = PropertySetter, SetProperty = PropertySetter,
        ExtensionMethod = Extension,
        // a plain call on an instance (the resolvers' names)
        Instance = Normal,
        Method = Normal,
        // an event's raise accessor called (MemberResolver2: E(...) inside the declaring class with a custom raise)
        EventRaise = Extension + 1,
        // TypeSynthesizer's: a call the binder looks up by its name, a call whose method is already set
        ByName = Normal, Resolved = Normal,
        // MemberResolver's: a call through an interface (a virtual call)
        Interface = Virtual,
        // the parsers': a built-in routine's call (Assert), an array's construction; a call bound
        // by its name, a method called on an expression
        Intrinsic = EventRaise + 1, NewArray, Named = ByName, Invoke = Normal,
        // an assert call (the intrinsic one): ExpressionParser2 keeps it only while asserts are on
        Conditional = Intrinsic,
        // MemberResolver2's: an instance's metaclass read through its virtual GetMetaClass
        MetaClassInstance = Virtual,
    }

    /// <summary>A source position of a node; Assign copies another one.</summary>
    public partial class SourcePosition
    {
        public int Line;
        public int Column;
        public string File;

        /// <summary>The same as Assign, as the element files call it.</summary>
        public void CopyFrom(SourcePosition other)
        {
            Assign(other);
        }

        public void Assign(SourcePosition other)
        {
            if (other == null || other == this) return;
            Line = other.Line;
            Column = other.Column;
            File = other.File;
            EndLine = other.EndLine;
            EndColumn = other.EndColumn;
            StartOffset = other.StartOffset;
            EndOffset = other.EndOffset;
            MiddleLine = other.MiddleLine;
            MiddleColumn = other.MiddleColumn;
        }
    }

    /// <summary>
    /// An expression of the compiler's model.
    /// </summary>
    public abstract partial class ExpressionNode : SourceLocation
    {
        private readonly SourcePosition position = new SourcePosition();

        public abstract ValueKind ValueKind { get; }
        public SourcePosition Position { get { return position; } }

        /// <summary>The node's place in the source as the element files read it (the same as Position).</summary>
        public SourcePosition Span { get { return position; } }

        /// <summary>Set on a node that may stand on the left of an assignment (beyond locals, parameters and fields).</summary>
        public bool IsAssignable { get; set; }
    }

    /// <summary>An expression whose type is stored on the node.</summary>
    public abstract partial class TypedNode : ExpressionNode
    {
        public TypeReference Type { get; set; }
    }

    /// <summary>A call or member access; Parent is the value it is taken on (a call's Self, a member's Instance), a nil-safe access's AssignmentTarget (x:y) among them.</summary>
    public abstract partial class ExpressionRef : ExpressionNode
    {
        public ExpressionNode Parent { get; set; }
    }

    public partial class CallNode : ExpressionRef
    {
        private readonly ArgumentList arguments;

        public CallNode() : this(new ArgumentList())
        {
        }

        /// <summary>A call that takes over the given operand list as its arguments.</summary>
        public CallNode(ArgumentList arguments)
        {
            this.arguments = arguments;
        }

        public override ValueKind ValueKind { get { return ValueKind.Call; } }
        public ArgumentList Arguments { get { return arguments; } }
        public MethodSymbol Method { get; set; }
        public ExpressionNode Self { get { return Parent; } set { Parent = value; } }
        public CallKind Kind { get; set; }
        /// <summary>The call's value type; a constructor call (as the rewriters make one) is of the type it creates.</summary>
        public TypeReference ResolvedType { get { return resolvedType ?? (Kind == CallKind.Constructor ? OwnerType : null); } set { resolvedType = value; } }
        private TypeReference resolvedType;
        public TypeReference InstantiatedType { get; set; }

        /// <summary>The instance the method is called on, as the validator names it (the same as Self).</summary>
        public ExpressionNode Instance { get { return Self; } set { Self = value; } }

        /// <summary>The type whose method is called (a base of the operand type that declares it).</summary>
        public TypeReference OwnerType { get; set; }

        /// <summary>The expression the call was bound from (an operator node or the invoked value).</summary>
        public ExpressionNode Expression { get; set; }
    }

    /// <summary>A method named on a target (Target.MethodName), as in a delegate creation.</summary>
    public partial class MethodCallNode : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.MethodAddress; } }
        public ExpressionNode Target { get; set; }
        public string MethodName { get; set; }
        public MethodSymbol Method { get; set; }
        public TypeReference InstanceType { get; set; }
        public List<TypeReference> GenericArguments { get; set; }
    }

    /// <summary>An inline array or set constructor [a, b, c..d].</summary>
    public partial class ArrayExpression : TypedNode
    {
        private readonly List<ExpressionNode> items = new List<ExpressionNode>();

        public override ValueKind ValueKind { get { return ValueKind.InlineArray; } }
        public bool IsSetConstructor { get; set; }
        public int Count { get { return items.Count; } }
        public ExpressionNode this[int index] { get { return items[index]; } set { items[index] = value; } }
        public void Add(ExpressionNode item) { items.Add(item); }
        public void AddRange(IEnumerable<ExpressionNode> range) { items.AddRange(range); }
    }

    /// <summary>A collection literal; its items are argument slots so they can be retyped.</summary>
    public partial class CompositeValue : TypedNode
    {
        private readonly List<ArgumentSlot> items = new List<ArgumentSlot>();

        public override ValueKind ValueKind { get { return ValueKind.CollectionLiteral; } }
        public List<ArgumentSlot> Items { get { return items; } }
    }

    public class ParenthesizedNode : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Parenthesized; } }
        public ExpressionNode Inner { get; set; }
    }

    public partial class TypeOfExpression : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.TypeOf; } }
    }

    /// <summary>The target of an assignment expression, with its declared (inline var) type.</summary>
    public partial class AssignmentTarget : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Assignment; } }
        public ExpressionNode Target { get; set; }
        public ExpressionNode Value { get; set; }
        public TypeReference DeclaredType { get; set; }
        public TypeReference ResolvedType { get; set; }
    }

    /// <summary>nil, or an empty instance placeholder; LiteralType is set once it is typed.</summary>
    public partial class LiteralNode : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Nil; } }
        public TypeReference LiteralType { get; set; }
    }

    /// <summary>A captured value read through the closure's field for it (Field: the capture entry).</summary>
    public partial class AnonymousFieldValue : ExpressionNode
    {
        public AnonymousFieldValue()
        {
        }

        public AnonymousFieldValue(CodeModel.ScopeItem field)
        {
            Field = field;
        }

        public override ValueKind ValueKind { get { return ValueKind.AnonymousField; } }
        public CodeModel.ScopeItem Field { get; set; }
    }

    public partial class BlockNode : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Statement; } }
        public ExpressionNode ResultExpression { get; set; }
    }

    public partial class AssignOpNode : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.AssignOperator; } }
        public ExpressionNode Target { get; set; }
        public ExpressionNode Value { get; set; }
    }

    /// <summary>@x: the pointer type is computed once and kept in Type.</summary>
    public partial class ConstNode : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.AddressOf; } }
        public ExpressionNode Operand { get; set; }
    }

    /// <summary>x^.</summary>
    public partial class AddressOfExpression : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Dereference; } }
        public ExpressionNode Operand { get; set; }
    }

    /// <summary>A value computed elsewhere and wrapped here; Target holds it with its type.</summary>
    public partial class ExpressionWrapper : ExpressionNode
    {
        public ExpressionWrapper()
        {
        }

        /// <summary>A use of the statement-declared variable (or shared temporary) target.</summary>
        public ExpressionWrapper(CodeModel.ArgumentItem target)
        {
            Target = target;
        }

        public override ValueKind ValueKind { get { return ValueKind.Wrapped; } }
        public CodeModel.ArgumentItem Target { get; set; }

        /// <summary>The wrapped variable as the validator and the parsers read it (the same as Target).</summary>
        public CodeModel.ArgumentItem Value { get { return Target; } set { Target = value; } }
        public CodeModel.ArgumentItem Inner { get { return Target; } set { Target = value; } }

        /// <summary>The same as Target, as the printer names it.</summary>
        public CodeModel.ArgumentItem Variable { get { return Target; } set { Target = value; } }

        /// <summary>The same as Target, as the expression-tree converter names it.</summary>
        public CodeModel.ArgumentItem Argument { get { return Target; } set { Target = value; } }
    }

    /// <summary>How a wrapped variable's value is produced: at once, on first use, or as a task.</summary>
    public enum MethodKind
    {
        Synchronous,
        Deferred,
        Async,
        // ExpressionParser2's: a value-type argument passed as a copy (ArgumentItem.CopyKind)
        Copy,
        // ExpressionPumper's name for Copy: such a with/using item is held as a typed reference to
        // the value (mkrefany when it is set, refanyval when it is read)
        ᐒ = Copy,
    }


    /// <summary>a[i, j].</summary>
    public partial class ArgumentsNode : ExpressionNode
    {
        private readonly List<ExpressionNode> indexes = new List<ExpressionNode>();

        public override ValueKind ValueKind { get { return ValueKind.ArrayIndex; } }
        public ExpressionNode ArrayOperand { get; set; }
        public int Count { get { return indexes.Count; } }
        public void Add(ExpressionNode index) { indexes.Add(index); }
        public ExpressionNode this[int index] { get { return indexes[index]; } set { indexes[index] = value; } }
    }

    public partial class ConditionalExpression : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Conditional; } }
        public ExpressionNode Condition { get; set; }
        public ExpressionNode WhenTrue { get; set; }
        public ExpressionNode WhenFalse { get; set; }
    }

    /// <summary>A field of a field symbol; FieldType may name generic parameters of its owner.</summary>
    public partial class FieldSymbol : MemberDefinition, SymbolOwner
    {
        MemberKind SymbolOwner.Accessibility { get { return this is ConstantSymbol ? MemberKind.Constant : MemberKind.Field; } }

        public TypeReference FieldType { get; set; }

        /// <summary>A readonly field: assignable only in its own type's constructors.</summary>
        public bool IsInitOnly { get; set; }

        /// <summary>Set once the field has been written through an assignment.</summary>
        public bool Final { get; set; }
        public MemberVisibility Visibility { get; set; }
    }

    /// <summary>A constant member of a type: a field whose value is fixed at compile time.</summary>
    public class ConstantSymbol : FieldSymbol
    {
        /// <summary>The constant's declared type (the same as FieldType).</summary>
        public ConstantValue Value { get; set; }
    }

    /// <summary>The declared visibility of a field.</summary>
    public enum MemberVisibility
    {
        Private,
        Protected,
        Assembly,
        Public,
        // the parsers' further values: no visibility written, "assembly and protected",
        // "assembly or protected"
        None,
        AssemblyAndProtected,
        AssemblyOrProtected,
        // DeclarationParser's nested-type lookups: any visibility, the default one
        All, Default,
        // AspectBinding's names for the same values
        Family = Protected,
        FamilyOrAssembly = AssemblyOrProtected,
        FamilyAndAssembly = AssemblyAndProtected,
        // the code model's name (009 a/AccessorMethod) for no visibility known
        Unknown = None,
    }

    /// <summary>A static field access; Type is the type that holds the field.</summary>
    public partial class FieldAccessExpression : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.FieldAccess; } }
        public FieldSymbol Field { get; set; }
    }

    /// <summary>instance.member for a field of an instance.</summary>
    public partial class ParamRefNode : ExpressionRef
    {
        public override ValueKind ValueKind { get { return ValueKind.MemberAccess; } }
        public ExpressionNode Instance { get { return Parent; } set { Parent = value; } }
        public FieldSymbol Member { get; set; }

        /// <summary>The field as the validator reads it (the same as Member).</summary>
        public FieldSymbol Field { get { return Member; } set { Member = value; } }
    }

    public partial class UnaryNode : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Unary; } }
        public ExpressionNode Operand { get; set; }
    }

    public partial class BinaryNode : TypedNode
    {
        public BinaryNode()
        {
        }

        public BinaryNode(ExpressionNode left, ExpressionNode right, TypeReference type, OperatorKind op)
        {
            Left = left;
            Right = right;
            Type = type;
            Operator = op;
        }

        public override ValueKind ValueKind { get { return ValueKind.Binary; } }
        public OperatorKind Operator { get; set; }
        public ExpressionNode Left { get; set; }
        public ExpressionNode Right { get; set; }
    }

    /// <summary>a..b inside a set constructor.</summary>
    public partial class BinaryExpression : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Range; } }
        public ExpressionNode Left { get; set; }
        public ExpressionNode Right { get; set; }
    }

    /// <summary>The value of parameter Index of the current member.</summary>
    public partial class ArgumentLoad : ExpressionNode
    {
        public ArgumentLoad()
        {
            IsAssignable = true;
        }

        public override ValueKind ValueKind { get { return ValueKind.Argument; } }
        public int Index { get; set; }
    }

    /// <summary>The value of local LocalIndex of the current member.</summary>
    public partial class ConstantHandle : ExpressionNode
    {
        public ConstantHandle()
        {
            IsAssignable = true;
        }

        public override ValueKind ValueKind { get { return ValueKind.Local; } }
        public int LocalIndex { get; set; }
    }

    public partial class ByRefArgument : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.OutArgument; } }
        public ExpressionNode Inner { get; set; }
    }

    /// <summary>A null value of a nullable type.</summary>
    public partial class NullableExpr : TypedNode
    {
        public NullableExpr(TypeReference type)
        {
            Type = type;
        }

        public override ValueKind ValueKind { get { return ValueKind.NullableValue; } }
    }

    /// <summary>new T[n].</summary>
    public partial class ArrayAccessNode : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.NewArray; } }
        public ExpressionNode Length { get; set; }
    }

    /// <summary>A type named where a value is expected (T.Method).</summary>
    public partial class LocalVariableExpression : TypedNode
    {
        public override ValueKind ValueKind { get { return ValueKind.TypeName; } }
    }

    /// <summary>
    /// A use of a parameter of an anonymous method (Owner) inside its body; index -1 is its result.
    /// </summary>
    public partial class ConstantNode : ExpressionNode
    {
        public ConstantNode(CodeModel.TypeSymbol owner, int parameterIndex)
        {
            Owner = owner;
            ParameterIndex = parameterIndex;
        }

        public override ValueKind ValueKind { get { return ValueKind.ParameterReference; } }
        public CodeModel.TypeSymbol Owner { get; private set; }
        public int ParameterIndex { get; private set; }
    }
}
