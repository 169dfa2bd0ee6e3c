namespace ڄ
{
    // The names _/ExpressionParser.cs (and LambdaRewriter) read the model under; each forwards to
    // the member the other files name.
    public partial class ResolutionContext
    {
        /// <summary>The scope's kind (Kind).</summary>
        public ContextKind ᓞ { get { return Kind; } set { Kind = value; } }

        /// <summary>The scope's flags (Flags).</summary>
        public ModifierFlags ᙔ { get { return Flags; } set { Flags = value; } }

        /// <summary>The type the scope is in (CurrentType).</summary>
        public TypeReference ᙓ { get { return CurrentType; } }

        /// <summary>The method the scope is in (Method), null outside one.</summary>
        public MethodDefinition ᒆ { get { return Method; } }
    }

    public partial class ExpressionNode
    {
        /// <summary>The node's place in the source (Position).</summary>
        public SourcePosition ด { get { return Position; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>The type that declares the method (DeclaringType).</summary>
        public TypeReference irh { get { return DeclaringType; } }

        /// <summary>A class (static) method (IsStatic).</summary>
        public bool ላ { get { return IsStatic; } }
    }

    public partial class CallNode
    {
        /// <summary>The receiver (Self).</summary>
        public ExpressionNode ᜨ { get { return Self; } set { Self = value; } }

        /// <summary>How the method is called (Kind).</summary>
        public CallKind jjl { get { return Kind; } set { Kind = value; } }

        /// <summary>The type the method is looked up in (OwnerType).</summary>
        public TypeReference jji { get { return OwnerType; } set { OwnerType = value; } }

        /// <summary>The call's result type (ResolvedType).</summary>
        public TypeReference ᒜ { get { return ResolvedType; } set { ResolvedType = value; } }

        /// <summary>The positional arguments (Arguments).</summary>
        public ArgumentList jjn { get { return Arguments; } }

        /// <summary>Names the called method (SetMethodName).</summary>
        public void dno(string name, string upperName) { SetMethodName(name, upperName); }
    }
}
