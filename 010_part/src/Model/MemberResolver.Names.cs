namespace CoreModel
{
    /// <summary>
    /// The names the member resolvers (BranoMex/Prirara/Compiler/MemberResolver.cs, MemberResolver2)
    /// read on a class and a method.
    /// </summary>
    public partial class ClassSymbol
    {
        /// <summary>The interfaces the class itself lists.</summary>
        /// <summary>How far the member checks got for the class (MemberResolver.EnsureTypeMembersResolved sets 4 before it recurses).</summary>
        public int ResolveStage { get; set; }

        public int InterfaceCount { get { return DeclaredInterfaces.Count; } }
        public TypeReference GetInterface(int index) { return DeclaredInterfaces[index]; }

        /// <summary>The event the class itself declares under that name, static or instance; null when there is none.</summary>
        public Prirara.Compiler.EventDefinition FindEvent(bool isStatic, string upperName)
        {
            for (int i = 0; i < EventCount; i++)
            {
                Prirara.Compiler.EventDefinition @event = GetEvent(i);
                if (@event.IsStatic == isStatic && string.Equals(@event.Name, upperName, System.StringComparison.OrdinalIgnoreCase))
                    return @event;
            }
            return null;
        }
    }

    public partial class MethodDefinition
    {
        /// <summary>The same as IsSynthetic: a method the compiler made (an interface-mapping stub).</summary>
        public bool IsCompilerGenerated { get { return IsSynthetic; } set { IsSynthetic = value; } }
    }

    public partial class MethodSymbol
    {
        /// <summary>A property's or event's accessor (a special name with the get_/set_/add_/remove_ prefix), as MemberResolver tests it.</summary>
        public bool IsAccessor
        {
            get
            {
                if (!IsSpecialName || Name == null)
                    return false;
                string name = Name.ToUpperInvariant();
                return name.StartsWith("GET_") || name.StartsWith("SET_") || name.StartsWith("ADD_") || name.StartsWith("REMOVE_");
            }
        }
    }

    public partial class ArrayAccessNode
    {
        /// <summary>The indices (Dimensions), as ExpressionVerifier names them.</summary>
        public ArgumentList Indexes { get { return Dimensions; } }
    }

    public partial class MethodDefinition
    {
        public bool HasSpecialName { get { return IsSpecialName; } set { IsSpecialName = value; } }

        /// <summary>The property or event this method is an accessor of (OwnerMember), as MemberResolver names it.</summary>
        public IMemberRef AccessorOwner { get { return OwnerMember; } set { OwnerMember = value; } }
    }

    public partial class ArgumentSlot
    {
        /// <summary>The argument's passing mode (Mode), as MemberResolver names it.</summary>
        public ParameterMode Modifier { get { return Mode; } set { Mode = value; } }
    }

    public partial class ParamRefNode
    {
        /// <summary>The field's receiver (Instance), as MemberResolver names it.</summary>
        public ExpressionNode Self { get { return Instance; } set { Instance = value; } }
    }
}

namespace BranoMex.Prirara.Compiler
{
    public partial class GenericParam
    {
        /// <summary>Ends the parameter's declaration: its constraints are computed (ComputeConstraints), as MemberResolver names it.</summary>
        public void FinishConstraints() { ComputeConstraints(); }
    }
}

namespace CoreModel
{
    public partial class SourcePosition
    {
        /// <summary>The key of the position's file among the project's sources (SourceFilesByName: the file name).</summary>
        public string FileKey { get { return File; } }

        /// <summary>Whether the position was set (a file or a line); a member the compiler made has none.</summary>
        public bool IsValid { get { return File != null || Line > 0; } }
    }
}
