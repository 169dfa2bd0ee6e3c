namespace CoreModel
{
    // The names the type builders (MetaClassBuilder in AddMetaClass{,.rodl}.cs, SetTypeEmitter,
    // FutureBridgeBuilder, TypeSynthesizer) and ValueTrackingVisitor read the model under; each
    // forwards to the member the other files name, unless it says otherwise.
    public abstract partial class TypeReference
    {
        /// <summary>Non-zero for a generic type (its GenericCount); a set type may not be nested in one.</summary>
        public int ExtraFlags { get { return GenericCount; } }

        /// <summary>Non-zero when the type has a MetaClass (MetaClass is set), so it declares GetMetaClass.</summary>
        public int MetaClassFlags { get { return MetaClass != null ? 1 : 0; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>Declared public (IsPublic); the builders clear it on their helper types.</summary>
        public bool IsVisible { get { return IsPublic; } set { IsPublic = value; } }

        /// <summary>The class's MetaClass (MetaClassSymbol, which MetaClassBuilder sets).</summary>
        public override TypeReference MetaClass { get { return MetaClassSymbol; } }

        /// <summary>On a MetaClass: the class it is the MetaClass of (MetaClassOwner); a class of T names it.</summary>
        public override TypeReference IsMetaClassFor { get { return MetaClassOwner; } }

        /// <summary>The source file (a Session) the class is declared in (Session), as the rewriters and TypeSynthesizer read it.</summary>
        public new object Owner { get { return Session; } }

        private bool declaredDelegate;
        private string module = "";

        /// <summary>A delegate type declared in source or made by the builders (they set it).</summary>
        public override bool IsDelegate { get { return declaredDelegate; } set { declaredDelegate = value; } }

        /// <summary>The referenced assembly the type comes from; "" for a type of the module being compiled.</summary>
        public override string Module { get { return module; } set { module = value ?? ""; } }
    }

    public partial class ContextInfo
    {
        /// <summary>The value an unresolved name is looked up on inside a method (an invariant method's self).</summary>
        public ExpressionNode SelfExpression { get; set; }
    }

    public partial class MethodSymbol
    {
        /// <summary>Hands the method's generic parameters to target (their owner becomes target) and leaves this method with none.</summary>
        public void MoveGenericParametersTo(MethodSymbol target)
        {
            foreach (GenericParameterSymbol parameter in genericParameters)
            {
                target.AddGenericParameter(parameter);
                BranoMex.Prirara.Compiler.GenericParam own = parameter as BranoMex.Prirara.Compiler.GenericParam;
                if (own != null)
                    own.SetOwner(target);
            }
            genericParameters.Clear();
        }
    }

    public partial class MethodDefinition
    {
        /// <summary>
        /// The context the method's body resolves names in beyond its own scope: its SelfExpression
        /// (set for the invariant methods); null for a plain method.
        /// </summary>
        public ContextInfo Context { get; set; }

        /// <summary>The context's self value (Context.SelfExpression); setting it gives the method a context.</summary>
        public ExpressionNode SelfExpression
        {
            get { return Context == null ? null : Context.SelfExpression; }
            set
            {
                if (Context == null)
                    Context = new ContextInfo();
                Context.SelfExpression = value;
            }
        }

        /// <summary>A method whose body is meant to be inlined at its calls (SetTypeEmitter's helpers).</summary>
        public bool Inline { get; set; }

        /// <summary>The statements an inline method's calls take in (its Body); null for a method that is not inline.</summary>
        public CodeModel.ElementBase2 InlinedStatements { get { return Inline ? Body : null; } }
    }

    public abstract partial class GenericParameterSymbol
    {
        /// <summary>Ends the parameter's declaration: its constraints are computed (ComputeConstraints).</summary>
        public void Complete() { ComputeConstraints(); }
    }

    public partial class AspectDeclaration
    {
        /// <summary>The source file the attribute is written in (Session).</summary>
        public object Context { get { return Session; } set { Session = value; } }
    }

    public partial class ExpressionWrapper
    {
        /// <summary>The variable the wrapped value is read from (Target): wrappers of one with-item or local share it.</summary>
        public CodeModel.ArgumentItem ParentList { get { return Target; } }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>Where the member is declared (Position), as SetTypeEmitter copies it onto a set's entries.</summary>
        public SourcePosition Comments { get { return Position; } }
    }

    public partial class ClassSymbol
    {
        /// <summary>Where the type is declared (Position).</summary>
        public SourcePosition Comments { get { return Position; } }
    }

    public partial class SourcePosition
    {
        /// <summary>An object a pass attaches to the position; SetTypeEmitter clears it on the methods it makes.</summary>
        public object Tag { get; set; }
    }

    public partial class ConstantValue
    {
        /// <summary>A string constant's text (AsString).</summary>
        public string Text { get { return AsString; } set { AsString = value; } }
    }
}

namespace CodeModel
{
    /// <summary>An anonymous method's parameters (MemberList), read as a signature when a delegate type is made for it.</summary>
    public sealed partial class TypeSymbol : CoreModel.IParameterizedMember
    {
        public int ParameterCount { get { return MemberList.Count; } }
        public CoreModel.ParameterSymbol GetParameter(int index) { return MemberList[index]; }
    }
}

namespace BranoMex.Prirara.Compiler
{
    public partial class ForwardTypeSymbol
    {
        /// <summary>The type name as written (Name).</summary>
        public string AsString { get { return Name; } }
    }

    public partial class GenericParam
    {
        /// <summary>Sets the name and its upper-case key (SetNames).</summary>
        public void AssignName(string name, string upperName) { SetNames(name, upperName); }
    }
}

public partial class BlockNode2
{
    /// <summary>The locals the block declares (Locals).</summary>
    public LocalDeclarationList Variables { get { return Locals; } set { Locals = value; } }
}

public sealed partial class ItemList
{
    /// <summary>The list's owner/result type (the field ResultType and OwnerType read); null for a signature with no result.</summary>
    public CoreModel.TypeReference ParentMethod { get { return declaration; } }
}
