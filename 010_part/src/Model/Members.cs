namespace CoreModel
{
    using System.Collections.Generic;

    public enum MethodKind2
    {
        Normal,
        /// <summary>The same as Normal (the resolvers' name).</summary>
        Method = Normal,
        Constructor,
        ClassConstructor,
        Operator,
        Conversion,
        Finalizer,
        // the code generator's name for a plain method
        Default = Normal,
        // MemberResolver's name for an interface member's stub (a plain method calling the implementation)
        Implementation = Normal,
        // LambdaRewriter's name for a closure method (a plain method)
        Ꮥ = Normal,
    }

    /// <summary>How a parameter is passed, or how an argument is given at a call.</summary>
    public enum ParameterMode
    {
        Positional,
        Named,
        Var,
        Out,
        // the by-value mode (Positional) as the other files name it: MemberBuilder (operator and
        // async-method checks), the code generator's and MemberResolver's "In", ExpressionBuilder's
        // and the array accessors' "Value"
        Default = Positional,
        In = Positional,
        Value = Positional,
        // a member of a query's anonymous range type (CastParser): an ordinary one, or a
        // transparent identifier that carries the earlier range variables
        Normal = Positional,
        Transparent = Out + 1,
        // a parameter written with no modifier, as the code model (009) names it
        None = Positional,
        // the place of a result (a function's or a property's read type), as the variance check
        // (GenericBinder.CheckVariance) is told it
        Result,
    }

    /// <summary>
    /// A place in the source (a file position) that messages point at.
    /// </summary>
    public interface SourceLocation
    {
    }

    /// <summary>
    /// The member whose body is being resolved: it answers the types of its self, parameters,
    /// locals and result.
    /// </summary>
    public interface DisplayContext
    {
        /// <summary>A method, a property, or a type-parameter list being parsed (Class).</summary>
        MemberKind Kind { get; }
        bool IsStatic { get; }
        TypeReference SelfType { get; }

        /// <summary>The type that declares the member (null for a context of no type).</summary>
        TypeReference DeclaringType { get; }
        TypeReference GetParameterType(int index);
        TypeReference GetLocalType(int index);
        TypeReference GetResultType();

        /// <summary>The member's qualified name, for messages.</summary>
        string ContextName { get; }
        bool IsExternal { get; }
        ClassSymbol Scope { get; }
        bool IsGenericContext { get; }
        TypeReference GetGenericArgument(int index);
    }

    /// <summary>The declaration a forward-declared type stands for until it is resolved.</summary>
    public interface IStatementElement
    {
    }

    /// <summary>A node of the source model.</summary>
    public interface ICodeNode
    {
    }

    /// <summary>A named element of the source model.</summary>
    public interface INamedElement
    {
    }

    /// <summary>An attribute as a named element resolves it.</summary>
    public interface IAttributeData
    {
    }

    /// <summary>A member of a type (method, field, property, event).</summary>
    public abstract partial class MemberDefinition
    {
        private AttributeList attributes = new AttributeList();

        public virtual string Name { get; set; }
        public virtual TypeReference DeclaringType { get; set; }
        public virtual bool IsStatic { get; set; }
        public int AttributeCount { get { return attributes.Count; } }
        public CustomAttribute GetScope(int index) { return attributes[index]; }
        public void AddAttribute(AspectDeclaration attribute) { attributes.Add(attribute); }
    }

    /// <summary>A custom attribute applied to a type or member: its type and constant arguments.</summary>
    public partial class CustomAttribute
    {
        private readonly TypeReference attributeType;
        private readonly List<ExpressionNode> arguments = new List<ExpressionNode>();

        public CustomAttribute(TypeReference attributeType)
        {
            this.attributeType = attributeType;
        }

        /// <summary>For an attribute declared in source (AspectDeclaration), which answers from its own parts.</summary>
        protected CustomAttribute()
        {
        }

        public virtual TypeReference GetAttributeType() { return attributeType; }

        /// <summary>The attribute's type as the symbols read it (the same as GetAttributeType()).</summary>
        public TypeReference Type { get { return GetAttributeType(); } }

        /// <summary>The symbol the attribute stands for when its type is not resolved yet.</summary>
        public CodeModel.TypeSymbol Symbol { get; set; }
        public virtual int ArgumentCount { get { return arguments.Count; } }
        public virtual ExpressionNode GetArgument(int index) { return arguments[index]; }
        public void AddArgument(ExpressionNode argument) { arguments.Add(argument); }
    }

    /// <summary>The custom attributes declared on an element.</summary>
    public partial class AttributeList
    {
        private readonly List<AspectDeclaration> items = new List<AspectDeclaration>();

        public int Count { get { return items.Count; } }

        /// <summary>The count as the parameter lists read it.</summary>
        public int Length { get { return items.Count; } }
        public AspectDeclaration this[int index] { get { return items[index]; } }
        public void Add(AspectDeclaration attribute) { items.Add(attribute); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Clear() { items.Clear(); }
    }

    /// <summary>
    /// A parameter of a method; a parameter declared in source is a CodeModel.SymbolDefinition,
    /// whose Tag marks one that may be left out of a call even without a default value.
    /// </summary>
    public partial class ParameterSymbol : IParameterInfo
    {
        public ParameterSymbol(string name, TypeReference type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>The parameter's name (ParamName; SetNames sets it with the type's name as written).</summary>
        public virtual string Name { get { return ParamName; } set { SetNames(value, TypeName); } }

        /// <summary>The declared type (the same as ArgumentType).</summary>
        public virtual TypeReference Type { get { return ArgumentType; } set { ArgumentType = value; } }

        /// <summary>The declared type as the validator reads it (the same as Type).</summary>
        public TypeReference ParentScope { get { return Type; } }
        public bool IsParams { get; set; }

        /// <summary>A parameter or local that may not be assigned (a const parameter, a captured read-only copy).</summary>
        public bool IsReadOnly { get; set; }
        public virtual ParameterMode Modifier { get; set; }

        /// <summary>The passing mode as the parameter lists set it (the same value as Modifier).</summary>
        public ParameterMode Mode { get { return Modifier; } set { Modifier = value; } }
        public int Flags { get; set; }

        /// <summary>The declared type, as a parameter list's entries are read.</summary>
        public TypeReference Declaration { get { return Type; } }

        /// <summary>The default value; null when the parameter is required.</summary>
        public virtual ExpressionNode DefaultValue { get; set; }
    }

    /// <summary>The context code is compiled in (passed from the build to the emitter).</summary>
    public partial class ContextInfo
    {
        /// <summary>The domain the build converts resources and compiles licences in; BuildProject disposes it.</summary>
        public Build.AppDomainHolder ResourceDomain { get; set; }

        /// <summary>The domain the aspects of the build run in, shared by every aspect binder of the context.</summary>
        public Build.AppDomainHolder HostDomain { get; set; }
    }

    public partial class MethodSymbol : MemberDefinition, SymbolOwner, IParameterizedMember
    {
        private readonly List<ParameterSymbol> parameters = new List<ParameterSymbol>();
        private readonly List<GenericParameterSymbol> genericParameters = new List<GenericParameterSymbol>();

        public MethodKind2 MethodKind { get; set; }

        /// <summary>For an operator method: which class of operator it implements.</summary>
        public OperatorKind OperatorKind { get; set; }
        public bool IsConstructor { get { return Kind == MethodKind2.Constructor || Kind == MethodKind2.ClassConstructor; } }
        MemberKind SymbolOwner.Accessibility { get { return MemberKind.Method; } }

        /// <summary>The result; its Type is null for a procedure.</summary>
        public virtual ParameterSymbol Result { get; set; } = new ParameterSymbol(null, null);

        /// <summary>The name without generic or overload decoration.</summary>
        public string BaseName
        {
            get
            {
                int i = Name == null ? -1 : Name.IndexOf('<');
                return i < 0 ? Name : Name.Substring(0, i);
            }
        }

        /// <summary>The result as the validator reads it (the same as Result).</summary>
        public ParameterSymbol ReturnValue { get { return Result; } }

        public virtual int ParameterCount { get { return parameters.Count; } }
        public virtual ParameterSymbol GetParameter(int index) { return parameters[index]; }
        public void AddParameter(ParameterSymbol parameter) { parameters.Add(parameter); }

        /// <summary>Number of trailing parameters that have a default value (or one not evaluated yet, the declaration's Tag, as overload resolution takes it).</summary>
        public int DefaultParameterCount
        {
            get
            {
                int count = 0;
                for (int i = ParameterCount - 1; i >= 0 && (GetParameter(i).DefaultValue != null || GetParameter(i) is CodeModel.SymbolDefinition && ((CodeModel.SymbolDefinition)GetParameter(i)).Tag != null); i--) count++;
                return count;
            }
        }

        public virtual int GenericParameterCount { get { return genericParameters.Count; } }
        public virtual GenericParameterSymbol GetGenericParameter(int index)
        {
            return index >= 0 && index < genericParameters.Count ? genericParameters[index] : null;
        }
        public void AddGenericParameter(GenericParameterSymbol parameter) { genericParameters.Add(parameter); }

        /// <summary>True when both have the same parameter count and parameter types.</summary>
        public bool HasSameSignature(MethodSymbol other)
        {
            if (other.ParameterCount != ParameterCount || other.GenericParameterCount != GenericParameterCount) return false;
            for (int i = 0; i < ParameterCount; i++)
                if (!OverloadResolver.Compare(GetParameter(i).Type, other.GetParameter(i).Type, true)) return false;
            return true;
        }
    }

    /// <summary>The overload candidates a lookup collected (callers also name it ᄖ).</summary>
    public partial class MethodList
    {
        private readonly List<MethodSymbol> items = new List<MethodSymbol>();

        public int Count { get { return items.Count; } }
        public MethodSymbol GetItem(int index) { return items[index]; }
        public void Add(MethodSymbol method) { items.Add(method); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Clear() { items.Clear(); }

        public bool ContainsSignature(MethodSymbol method)
        {
            foreach (MethodSymbol item in items)
                if (item == method || item.HasSameSignature(method)) return true;
            return false;
        }
    }

    /// <summary>One argument of a call: its expression, name and passing mode.</summary>
    public partial class ArgumentSlot
    {
        public ArgumentSlot(ExpressionNode expression, string name, ParameterMode passing)
        {
            Expression = expression;
            Name = name;
            Passing = passing;
        }

        public ExpressionNode Expression { get; set; }
        public string Name { get; set; }
        public ParameterMode Passing { get; set; }

        /// <summary>The argument's expression as the validator reads and replaces it (the same as Expression).</summary>
        public ExpressionNode Value { get { return Expression; } set { Expression = value; } }

        /// <summary>The passing mode taken over from the bound parameter (the same as Passing).</summary>
        public ParameterMode Mode { get { return Passing; } set { Passing = value; } }

        /// <summary>The bound parameter's type, instantiated for the call.</summary>
        public TypeReference Type { get; set; }
    }

    /// <summary>
    /// The arguments of a call, the explicit or inferred generic arguments, and, after overload
    /// resolution, the parameter each argument was bound to.
    /// </summary>
    public partial class ArgumentList
    {
        private readonly List<ArgumentSlot> items = new List<ArgumentSlot>();

        public int Count { get { return items.Count; } }
        public ArgumentSlot this[int index] { get { return items[index]; } }
        public List<TypeReference> GenericArguments { get; set; }
        public int[] ParameterIndices { get; set; }

        /// <summary>The generic arguments as the validator reads them (the same list as GenericArguments).</summary>
        public List<TypeReference> Types { get { return GenericArguments; } set { GenericArguments = value; } }

        /// <summary>The parameter each argument is bound to, as the validator reads it (the same as ParameterIndices).</summary>
        public int[] Order { get { return ParameterIndices; } set { ParameterIndices = value; } }

        /// <summary>Appends an argument bound to a parameter of the given type (null while unbound).</summary>
        public void Add(ExpressionNode expression, TypeReference type, ParameterMode passing)
        {
            ArgumentSlot slot = new ArgumentSlot(expression, null, passing);
            slot.Type = type;
            items.Add(slot);
        }

        /// <summary>Appends a positional slot with no expression yet and returns it for the caller to fill.</summary>
        public ArgumentSlot Add()
        {
            ArgumentSlot slot = new ArgumentSlot(null, null, ParameterMode.Positional);
            items.Add(slot);
            return slot;
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    /// <summary>
    /// How an expression is being resolved. Bit 1 (FrontEnd/ExpressionParser.cs tests it by number) makes a
    /// colon end the expression instead of starting member access: case labels set it, and it is
    /// cleared inside parentheses; Statement, CaseLabel and NoColonAccess are its callers' names.
    /// </summary>
    [System.Flags]
    public enum ModifierFlags
    {
        None = 0,
        Statement = 1,
        CaseLabel = Statement,
        InContract = 4,
        NoColonAccess = Statement,
        InMetaClassLookup = 16,
        SkipImplicitConversions = 32,
        LiftedNullable = 64,
    }

    /// <summary>Finds types by their upper-case full name while attributes are read.</summary>
    public interface TypeScope
    {
        TypeReference FindType(string name);
    }

    /// <summary>
    /// The scope a name or call is resolved in.
    /// </summary>
    public partial class ResolutionContext
    {
        public ResolutionContext(ResolutionContext parent, OverloadResolver resolver, TypeReference currentType, DisplayContext contextReference)
        {
            Parent = parent;
            Resolver = resolver;
            CurrentType = currentType;
            ContextReference = contextReference;
        }

        public ResolutionContext Parent { get; private set; }
        public OverloadResolver Resolver { get; private set; }
        public TypeReference CurrentType { get; private set; }
        public DisplayContext ContextReference { get; private set; }

        /// <summary>What the expression being resolved is (a statement, a case label, ...) and what it may skip.</summary>
        public ModifierFlags Flags { get; set; }

        /// <summary>The file (session or data) this scope belongs to; null for a scope of no file.</summary>
        public virtual object aFile { get { return Parent == null ? null : Parent.aFile; } }
    }
}
