namespace CoreModel
{
    using System;

    /// <summary>Members of methods that Helpers and the semantic hub read.</summary>
    public partial class MethodSymbol
    {
        /// <summary>The name upper-cased, as lookups key it.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }

        /// <summary>The hash of UpperName (Helpers.GetStringHash), which lookups compare before the name.</summary>
        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }

        /// <summary>The access the method is declared with.</summary>
        public virtual AccessLevel Visibility { get; set; }

        /// <summary>An accessor or operator method (get_/set_/add_/remove_/raise_/op_ names), not shown under its own name.</summary>
        public virtual bool IsSpecialName { get; set; }

        /// <summary>A method declared abstract: a descendant has to implement it.</summary>
        public virtual bool IsAbstract { get; set; }
    }

    /// <summary>An attribute applied in source: the attribute type, when it is known without its constructor.</summary>
    public partial class AspectDeclaration
    {
        private readonly SourcePosition position = new SourcePosition();

        public TypeReference Type { get; set; }

        /// <summary>Where the attribute is written.</summary>
        public SourcePosition Position { get { return position; } }

        /// <summary>The source file (a Session) the attribute is written in.</summary>
        public object Session { get; set; }
    }

    public abstract partial class MemberDefinition : SourceLocation
    {
        private readonly SourcePosition position = new SourcePosition();

        /// <summary>Where the member is declared.</summary>
        public SourcePosition Position { get { return position; } }

        /// <summary>The attributes declared on the member (the list GetScope/AddAttribute read and fill; AspectBinding may set a new one).</summary>
        public AttributeList CustomAttributes { get { return attributes; } set { attributes = value ?? new AttributeList(); } }

        /// <summary>Sets the name; upperName is its upper-case key, which UpperName computes from the name.</summary>
        public void SetNames(string name, string upperName)
        {
            Name = name;
        }

        /// <summary>The source file (a Session) the member is declared in; null for a member read from an assembly.</summary>
        public object Session { get; set; }

        /// <summary>The name as declared (the same as Name; a type's Name is its upper-case key).</summary>
        public string NameWithCase { get { return Name; } }
    }

    /// <summary>What a method declared in source holds beyond its signature.</summary>
    public partial class MethodDefinition
    {
        /// <summary>The method's statements (a block of statement nodes).</summary>
        public CodeModel.ElementBase2 Body { get; set; }

        /// <summary>The scope the method's body resolves in, made once by ScopeContext.Resolve.</summary>
        internal TypeScope parentType;

        /// <summary>The hidden class of the method's dynamic call sites; null until the first one is made.</summary>
        public MessageContext SiteContainer { get; set; }

        /// <summary>The class an iterator or a method with captured variables is rewritten into; null for any other method.</summary>
        public ClassSymbol ClosureClass { get; set; }

        /// <summary>Declared async: its body runs on the thread pool (MemberBuilder.BuildAsyncStateMachine).</summary>
        public bool IsAsync { get; set; }

        /// <summary>Declared virtual (the iterator class's generated interface implementations are).</summary>
        public bool Virtual { get; set; }

        /// <summary>For the public method an iterator is rewritten from: the class's MoveNext that holds its body.</summary>
        public MethodDefinition IteratorBody { get; set; }

        /// <summary>A method the compiler generates with its body already bound (TypeSynthesizer's members, the iterator rewriter's).</summary>
        public bool IsSynthetic { get; set; }

        // The iterator rewriter's (FrontEnd/IteratorRewriter.cs) names: IsSynthetic is IsSynthetic; ᛖ is copied from the iterator
        // method to its public replacement and read nowhere.
        public object ᛖ { get; set; }
    }

    /// <summary>
    /// A position is itself a place messages point at, and takes over the place of a node, type,
    /// member or attribute.
    /// </summary>
    public partial class SourcePosition : SourceLocation
    {
        /// <summary>Copies the position of location (a session's: its current token); a location with no position leaves this one as it is.</summary>
        public void Assign(SourceLocation location)
        {
            if (location is Session) { ((Session)location).Tokenizer.MarkStart(this); return; }
            SourcePosition position = location as SourcePosition;
            if (position == null && location is ExpressionNode) position = ((ExpressionNode)location).Position;
            if (position == null && location is TypeReference) position = ((TypeReference)location).Position;
            if (position == null && location is MemberDefinition) position = ((MemberDefinition)location).Position;
            if (position == null && location is AspectDeclaration) position = ((AspectDeclaration)location).Position;
            if (position == null && location is CodeModel.ElementBase2) position = ((CodeModel.ElementBase2)location).Position;
            Assign(position);
        }
    }

    /// <summary>What a declaration's attribute list carries beside the attributes.</summary>
    public partial class AttributeList
    {
        private readonly SourcePosition position = new SourcePosition();

        /// <summary>The documentation comment written before the declaration; null when there is none.</summary>
        public string DocComment { get; set; }

        /// <summary>Where the documentation comment stands.</summary>
        public SourcePosition Position { get { return position; } }

        /// <summary>What the aspects among the attributes ask for (interfaces or implementations for the members).</summary>
        public AspectBinding.AttributeFlags Flags { get; set; }
    }

    /// <summary>A type named as a value (the target of a static call or a constructor).</summary>
    public partial class LocalVariableExpression
    {
        public LocalVariableExpression()
        {
        }

        /// <summary>The type written at location.</summary>
        public LocalVariableExpression(SourceLocation location, TypeReference type)
        {
            Position.Assign(location);
            Type = type;
        }
    }

    /// <summary>A load of the parameter at an index.</summary>
    public partial class ArgumentLoad
    {
        public ArgumentLoad(int index) : this()
        {
            Index = index;
        }
    }

    /// <summary>What the scope is resolving (set by the parsers as they enter a body or clause).</summary>
    public partial class ResolutionContext
    {
        public ContextKind Kind { get; set; }
    }

    /// <summary>The field's type under the name the rewriters and constants read (the same as FieldType).</summary>
    public partial class FieldSymbol
    {
        public TypeReference Type { get { return FieldType; } set { FieldType = value; } }

        /// <summary>The name upper-cased, as lookups key it.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }

        /// <summary>The field's type (the same as FieldType; TypeSynthesizer's name).</summary>
        public TypeReference Sig { get { return FieldType; } set { FieldType = value; } }
    }

    /// <summary>What a closure class (an iterator's or a method's captured variables) holds.</summary>
    public partial class ClassSymbol
    {
        /// <summary>How the closure reaches the instance it was made for (the @Self field read through the closure).</summary>
        public ExpressionNode Self { get; set; }

        /// <summary>The @Current field the generated getters of an iterator read.</summary>
        public ParamRefNode Current { get; set; }

        /// <summary>Whether the class is so far only declared forward (as a class or an interface); None once declared in full.</summary>
        public Core.RoutineState ForwardState { get; set; }

        /// <summary>
        /// The anonymous and delegate types generated for this class's code, keyed by their shape
        /// (TypeSynthesizer's cache of TypeCacheEntry/CallSite); null until the first one is made.
        /// </summary>
        public System.Collections.Hashtable AnonymousTypes { get; set; }

        /// <summary>The parent class (the same as ParentType).</summary>
        public TypeReference BaseType { get { return ParentType; } set { ParentType = value; } }

        /// <summary>A record (value type): the same as IsValueType.</summary>
        public bool IsStruct { get { return IsValueType; } set { IsValueType = value; } }

        /// <summary>A compiler-generated type that is not shown by name (anonymous and delegate types).</summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Appends a new generic parameter owned by this type (numbered by the caller) and returns it.
        /// </summary>
        public BranoMex.Prirara.Compiler.GenericParam AddGenericParameter()
        {
            BranoMex.Prirara.Compiler.GenericParam parameter = new BranoMex.Prirara.Compiler.GenericParam(this, null, null, Resolver);
            AddGenericParameter(parameter);
            return parameter;
        }
    }

    public partial class MethodSymbol
    {
        /// <summary>Drops the method's generic parameters (the iterator rewriter moves them to the method it makes).</summary>
        public void ClearGenericParameters() { genericParameters.Clear(); }

        /// <summary>
        /// Appends a new generic parameter owned by this method (numbered by its place) and returns it.
        /// </summary>
        public BranoMex.Prirara.Compiler.GenericParam AddGenericParameter()
        {
            BranoMex.Prirara.Compiler.GenericParam parameter = new BranoMex.Prirara.Compiler.GenericParam(null, this, null, DeclaringType == null ? null : DeclaringType.Resolver);
            parameter.SetParameterNo(GenericParameterCount);
            AddGenericParameter(parameter);
            return parameter;
        }
    }

    /// <summary>An expression with statements run before it (a lazily created call site).</summary>
    public partial class BlockNode
    {
        /// <summary>The statement run before the value is read.</summary>
        public CodeModel.ElementBase2 Prelude { get; set; }

        /// <summary>The value the block gives (the same as ResultExpression).</summary>
        public ExpressionNode Value { get { return ResultExpression; } set { ResultExpression = value; } }
    }

    public partial class ParamRefNode
    {
        public ParamRefNode()
        {
        }

        /// <summary>instance.member.</summary>
        public ParamRefNode(FieldSymbol member, ExpressionNode instance)
        {
            Member = member;
            Instance = instance;
        }
    }

    public partial class FieldAccessExpression
    {
        public FieldAccessExpression()
        {
        }

        /// <summary>The static field read through type (the field's owner, or its generic instance).</summary>
        public FieldAccessExpression(FieldSymbol field, TypeReference type)
        {
            Field = field;
            Type = type;
        }
    }

    /// <summary>The member a late-bound call names (a dynamic property read or write, a method call).</summary>
    public partial class CallNode
    {
        public string MemberName { get; set; }
    }

    /// <summary>A named attribute argument under the names the attribute binder reads.</summary>
    public partial class NamedArgument
    {
        /// <summary>The member's name (the same as RawName).</summary>
        public string Name { get { return RawName; } }

        public string UpperName { get { return Helpers.ToUpperFast(RawName); } }

        /// <summary>Sets the name to the member's own, once the field or property is found.</summary>
        public void SetNames(string name, string upperName)
        {
            RawName = name;
        }
    }

    /// <summary>The target a method is named on, as the call nodes name it (the same as Target).</summary>
    public partial class MethodCallNode
    {
        public ExpressionNode Self { get { return Target; } set { Target = value; } }
    }

    public partial class MethodList
    {
        /// <summary>The candidate at index (the same as GetItem).</summary>
        [System.Runtime.CompilerServices.IndexerName("Candidate")]
        public MethodSymbol this[int index] { get { return GetItem(index); } }

        /// <summary>The same as Add.</summary>
        public void Append(MethodSymbol method) { Add(method); }
    }
}

namespace CodeModel
{
    /// <summary>What a member lookup by name (TypeReference.FindMember) also searches.</summary>
    [System.Flags]
    public enum LookupFlags
    {
        None = 0,
        // only the members the type itself declares (DeclarationParser: a global routine's name in its owner class)
        DeclaredOnly = 1,
        // the members inherited from the ancestors too (the default; MemberBuilder names it)
        IncludeInherited = None,
    }
}
