/*
 * Represents a region's initial pseudostate. It reports Kind Initial and the UML class name
 * "Pseudostate", and registers itself in the vertex name dictionary under its full name. Its
 * sanity check adds one rule to the shared vertex checks.
 */
namespace Eco.UmlRt.Impl
{
	public class InitialStateImpl : VertexImpl, IPseudostate
    {
        #region Constructors and initializers
        public InitialStateImpl(RegionImpl container, string name, IErrorLogger errorLogger)
			: base(container, name, errorLogger)
        {
		}
		#endregion

		#region IVertex Members

		protected override string GetUmlClassName()
		{
			return "Pseudostate";
		}

		#endregion

		#region IPseudostate Members

		public PseudostateKind Kind
		{
			get { return PseudostateKind.Initial ; }
		}

		#endregion

		#region IEcoV1StateImpl Members

		public override void InitializePartialNameDictionary(PartialNameDictionary vertexNameDictionary, PartialNameDictionary regionNameDictionary)
		{
            vertexNameDictionary.Install(FullStatemachineName, this);
        }

		#endregion

		#region IEcoVertex Members

		/// <summary>
		/// Runs the shared vertex checks first, then reports every outgoing transition that carries
		/// a trigger, since triggers are not allowed from the initial state.
		/// </summary>
		public override void PostEcoifySanityCheck(StateMachineImpl stateMachine)
		{
            base.PostEcoifySanityCheck(stateMachine);
			foreach (ITransition transition in Outgoing)
			{
				if (transition.Trigger != null)
					stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sTriggersNotAllowedFromInitialState(FullStatemachineName, transition.Trigger.Name));
			}

		}

		#endregion
	}
}
