namespace CoreModel
{
    /// <summary>What an aspect sets on a source method (AspectBinding's MethodDefinitionAdapter: External, Empty).</summary>
    public partial class MethodDefinition
    {
        /// <summary>The method is implemented outside the assembly (declared external): it gets no body.</summary>
        public bool IsExternalMethod { get; set; }

        /// <summary>The method has a body with no code, which the code generators may leave out.</summary>
        public bool IsEmptyBody { get; set; }
    }
}

namespace Prirara.Compiler
{
    /// <summary>The access an event is declared with (MemberBuilder gives it to the generated add/remove accessors).</summary>
    public partial class EventDefinition
    {
        public CoreModel.AccessLevel Visibility { get; set; }
    }
}
