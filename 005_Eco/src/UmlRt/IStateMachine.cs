using System;

namespace Eco.UmlRt
{
    /// <summary>A state or pseudostate in a region of a state machine.</summary>
    public interface IVertex : IModelElement
    {
        IRegion Container { get; }

        ITransitionCollection Outgoing { get; }

        ITransitionCollection Incoming { get; }

        string FullStatemachineName { get; }

        bool HasUntriggeredOutgoing { get; }

        bool IsFinalState { get; }

        /// <summary>The outermost region without orthogonal substates that holds this vertex.</summary>
        IRegion TopSimpleRegion { get; }

        [Obsolete("All properties moved to IVertex")]
        IEcoVertex EcoVertex { get; }
    }

    public interface IState : IVertex, IRegionContainer, IModelElement
    {
        IActivity Entry { get; }

        IActivity Exit { get; }

        /// <summary>The state attribute values that mean an object is in this state.</summary>
        IStateRepresentationPartCollection Representation { get; }

        bool IsSimple { get; }

        bool IsOrthogonal { get; }

        bool IsComposite { get; }

        [Obsolete("All properties moved to IState")]
        IEcoState EcoState { get; }
    }

    public interface IFinalState : IState
    {
    }

    public interface IStateMachine : IRegionContainer
    {
        IClass Class_ { get; }

        /// <summary>The attributes that hold the machine's state, one per region that needs one.</summary>
        IAttributeCollection AllStateAttributes { get; }

        ITrigger GetTriggerByName(string name);

        IVertex GetVertexByFullName(string fullName);

        IVertex GetVertexByPartialName(string partialName);

        IRegion GetRegionByPartialName(string partialName);
    }

    public interface ITransition
    {
        IRegion Region { get; }

        IVertex Source { get; }

        IVertex Target { get; }

        ITrigger Trigger { get; }

        IExpression Guard { get; }

        IActivity Effect { get; }
    }
}
