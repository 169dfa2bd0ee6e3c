namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>Outcome of binding an operator, a name or a call.</summary>
    public enum ResolveResult
    {
        None,
        Resolved,
        Error,
        // the parsers' names: a rule that does not apply (NotFound, an intrinsic NotHandled), one
        // that built its node (Handled), one that reported an error (Failed)
        NotFound = None,
        NoMatch = None,
        Success = Resolved,
        NotHandled = None,
        Handled = Resolved,
        Failed = Error,
        // the member resolvers' name for a member bound (MemberResolver3: Found, else NotFound)
        Found = Resolved,
        // ExpressionResolver2's name for an operator the binder did not find (resolved by hand)
        Unresolved = None,
        // the expression-tree converter's name for an operator the binder bound (result holds the call)
        Converted = Resolved,
    }

    public delegate void MessageHandler(Compiler.CompilerMessage message);

    /// <summary>Raised when a validator has finished a compile (sender is the validator).</summary>
    public delegate void FinishedHandler(object sender);

    /// <summary>
    /// What a compiling project asks of the build that runs it (ValidatorBase.Options; ProjectCompiler
    /// sets itself, its Build.IReferenceFinder): the XML a doc comment's &lt;include file="..."
    /// path="..."/&gt; stands for (DocCommentResolver). Null when the file cannot be read, "" when
    /// nothing matches.
    /// </summary>
    public interface ValidationOptions
    {
        string ResolveInclude(string fileName, string path);
    }

    /// <summary>
    /// The documentation comment written before a unit's namespace header, kept in
    /// ValidatorBase.ResultCache under the namespace's key; the comments of several files for one
    /// namespace form a chain (Next). The parser makes them, CompilerProject resolves their
    /// cross-references once all members are known.
    /// </summary>
    public class NamespaceDocumentation
    {
        private readonly SourcePosition location = new SourcePosition();

        public SourcePosition Location { get { return location; } }
        public string NamespaceName { get; set; }
        public string Text { get; set; }
        public NamespaceDocumentation Next { get; set; }
    }

    /// <summary>
    /// Finds types by name for the validator (AssemblyImporter does it over the referenced
    /// assemblies).
    /// </summary>
    public abstract partial class TypeResolver
    {
        /// <summary>Finds a type by its upper-case full name; null when there is none.</summary>
        public abstract TypeReference ResolveType(string name);
    }

    /// <summary>A method declared in source, with its body, parameters and locals.</summary>
    public partial class MethodDefinition : MethodSymbol, DisplayContext
    {
        private readonly ItemList parameterList = new ItemList(null);
        private readonly ItemList locals = new ItemList(null);

        /// <summary>The method's local variables.</summary>
        public ItemList Locals { get { return locals; } }

        /// <summary>
        /// The parameters declared in source, with the result type as the list's ResultType; a nested
        /// method's list goes on with the outer variables it uses (ValidatorBase.ExpandReference).
        /// </summary>
        public ItemList Parameters { get { return parameterList; } }
        /// <summary>The parameters declared in source: a call names these, the outer variables after them are added to it (ProcessMemberChanges).</summary>
        public override int ParameterCount
        {
            get
            {
                int count = parameterList.Count;
                while (count > 0 && parameterList[count - 1].Resolution != null)
                    count--;
                return count;
            }
        }
        public override ParameterSymbol GetParameter(int index) { return parameterList[index]; }

        /// <summary>The method kind as the validator reads it (the same as MethodKind).</summary>
        public MethodKind2 Kind { get { return MethodKind; } set { MethodKind = value; } }

        /// <summary>The method this one is nested in (an anonymous method's enclosing method); null at top level.</summary>
        public MethodDefinition Parent { get; set; }

        public TypeReference SelfType { get { return DeclaringType; } }

        public TypeReference GetParameterType(int index)
        {
            return GetParameter(index).Type;
        }

        public TypeReference GetLocalType(int index)
        {
            return locals[index].Type;
        }

        public TypeReference GetResultType()
        {
            return Result == null ? parameterList.ResultType : Result.Type;
        }

        public string ContextName { get { return DeclaringType == null ? Name : DeclaringType.FullName + "." + Name; } }
        public bool IsExternal { get { return IsExternalMethod; } set { IsExternalMethod = value; } }
        /// <summary>The class that declares the method; set, the method moves into it (an iterator's declaration into its enumerator as MoveNext).</summary>
        public ClassSymbol Scope
        {
            get { return DeclaringType as ClassSymbol; }
            set
            {
                if (Scope != null) Scope.RemoveMethod(this);
                DeclaringType = value;
                value.AddMember(this);
            }
        }
        public bool IsGenericContext { get { return GenericParameterCount > 0; } }

        public TypeReference GetGenericArgument(int index)
        {
            return GetGenericParameter(index);
        }

        /// <summary>The property or event this method is an accessor of; null for a plain method.</summary>
        public IMemberRef OwnerMember { get; set; }
    }

    /// <summary>The signature of an attribute's constructor: its parameters with their default values.</summary>
    public class MethodSignature
    {
        private readonly ItemList parameters = new ItemList(null);

        /// <summary>The constructor's parameters; each one's Value is its default.</summary>
        public ItemList Parameters { get { return parameters; } }
        public int ParameterCount { get { return parameters.Count; } }
        public CodeModel.SymbolDefinition GetParameter(int index) { return parameters[index]; }
    }

    /// <summary>One named argument of an attribute (a field or a property set by name).</summary>
    public partial class NamedArgument
    {
        /// <summary>True for a field set by name, false for a property.</summary>
        public bool IsField { get; set; }

        /// <summary>The member's name as written.</summary>
        public string RawName { get; set; }
        public ExpressionNode Value { get; set; }
    }

    public partial class NamedArgumentList
    {
        private readonly System.Collections.Generic.List<NamedArgument> items = new System.Collections.Generic.List<NamedArgument>();

        public int Count { get { return items.Count; } }
        public NamedArgument this[int index] { get { return items[index]; } }
        public void Add(NamedArgument argument) { items.Add(argument); }
    }

    /// <summary>An attribute (aspect) applied in source: its constructor and arguments.</summary>
    public partial class AspectDeclaration : SourceLocation
    {
        private readonly ArgumentList arguments = new ArgumentList();
        private readonly NamedArgumentList namedArguments = new NamedArgumentList();

        /// <summary>The attribute constructor the aspect is applied with.</summary>
        public MethodSymbol Constructor { get; set; }

        /// <summary>The constructor's arguments, in order.</summary>
        public ArgumentList Arguments { get { return arguments; } }
        public override int ArgumentCount { get { return arguments.Count; } }

        /// <summary>The fields and properties set by name.</summary>
        public NamedArgumentList NamedArguments { get { return namedArguments; } }
        public int NamedArgumentCount { get { return namedArguments.Count; } }
    }
}
