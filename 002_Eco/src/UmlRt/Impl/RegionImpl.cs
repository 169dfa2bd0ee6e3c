/*
 * A state machine region. It owns vertices and transitions, and after Ecoify it knows its named
 * states, its initial pseudostate, and flattened lists of all nested states and of leaf states.
 * Vertices add themselves through AddVertex when constructed. Ecoify lets each vertex ecoify
 * first, so nested regions are filled before the flattened lists are built. PostEcoifySanityCheck
 * relies on flags that Ecoify sets.
 */
using System.Collections.Generic;

namespace Eco.UmlRt.Impl
{
	public class RegionImpl : UmlRtElement, IEcoRegion
    {
        #region Instance fields

        private readonly IRegionContainer m_Container;

        #endregion

        #region Instance properties

        public IAttribute StateAttribute
        {
            get { return m_StateAttribute; }
            set { m_StateAttribute = value; }
        }

        /// <summary>
        /// Appends states depth-first, each state before the states of its sub-regions. With All
        /// true every state is added, and with All false only states without regions. For a region
        /// holding A, whose sub-region holds B and C, followed by D, All gives A, B, C, D and false
        /// gives B, C, D.
        /// </summary>
        public void AddStates(StateCollection List, bool All)
        {
            foreach (IState state in m_States)
            {
                if (All || state.Regions.Count == 0)
                    List.Add(state);
                foreach (RegionImpl subRegion in state.Regions)
                {
                    subRegion.AddStates(List, All);
                }
            }
        }

        #endregion

        #region Constructors and initializers

        /// <summary>
        /// A region placed directly in a state machine is top-level. A region needs an initial
        /// pseudostate if it is top-level or its state already has incoming transitions when this
        /// constructor runs.
        /// </summary>
        public RegionImpl(IRegionContainer Container, string Name)
            : base(Name)
        {
			m_Container = Container;
			m_IsTopLevel = Container is IStateMachine;
            m_NeedsInitialState = m_IsTopLevel || (Container as IState).Incoming.Count > 0;
        }

        #endregion

        #region Other methods

        public void Ecoify(StateMachineImpl StateMachine, IAttribute StateAttribute, IRegion VariableDefiningRegion, IRegion TopSimpleRegion)
        {
			m_States = new StateNamedCollection();
			m_StateMachine = StateMachine;
            m_AllStates = new StateCollection();
            // A region that names its own state attribute overrides the one passed down and
            // becomes the variable-defining region for everything below it.
            if (this.StateAttribute != null)
            {
                StateAttribute = this.StateAttribute;
                VariableDefiningRegion = this;
            }
			// Only the attribute of the state machine's first region is checked for allowing null.
			if (StateAttribute != null && StateAttribute == StateMachine.Regions[0].StateAttribute && StateAttribute.AllowNull)
				StateMachine.InitializationError(false, Interfaces.InterfacesStringRes.sRootStateAttributeAllowsNull(StateAttribute.Name, StateMachine.Class_.Name));
			// Any vertex that is not a state is taken as the initial pseudostate, and a second
			// such vertex is reported.
			foreach (VertexImpl vertex in m_Vertexes)
			{
                vertex.Ecoify(StateMachine, StateAttribute, VariableDefiningRegion, TopSimpleRegion);
				if (vertex is IState)
				{
					if (m_States.GetItemByName(vertex.Name) == null)
						m_States.Add(vertex as IState);
					else
						StateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sMultipleVertextesSameName(FullStatemachineName, vertex.Name));
				}
				else
				{
					if (m_InitialState == null)
						m_InitialState = vertex as IPseudostate;
					else
						StateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sRegionHasMultipleInitialStates(FullStatemachineName));
				}
			}
			if (m_InitialState == null && m_NeedsInitialState)
			{
				StateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sRegionHasNoInitialState(FullStatemachineName));
			}
			// Built after the loop because each state's Ecoify has by then filled its sub-regions'
			// States, which AddStates reads.
			m_AllStates = new StateCollection();
			AddStates(m_AllStates, true);
			m_AllSimpleStates = new StateCollection();
			AddStates(m_AllSimpleStates, false);
		}

		#endregion

		#region IRegion Members


        public IStateMachine StateMachine
        {
            get { return m_StateMachine; }
        }
		#endregion

        protected override string GetUmlClassName()
        {
            return "Region";
        }

		#region Private fields

        private readonly TransitionCollection m_Transitions = new TransitionCollection();
        private readonly VertexCollection m_Vertexes = new VertexCollection();
        private StateNamedCollection m_States = null;
        private StateCollection m_AllStates = null;
        private StateCollection m_AllSimpleStates = null;
        private StateMachineImpl m_StateMachine = null;
        private IAttribute m_StateAttribute = null;
        private IPseudostate m_InitialState = null;
		private readonly bool m_IsTopLevel = false;
        private bool m_NeedsInitialState = false;
		#endregion

		#region IRegion Members

		public IStateCollection AllStates
		{
			get { return m_AllStates; }
		}

		public IStateCollection AllSimpleStates
		{
			get { return m_AllSimpleStates; }
		}

		public IRegionContainer Container
		{
			get { return m_Container; }
		}

		#endregion

		#region IEcoRegion Members

		public IEcoRegion EcoRegion
		{
			get { return this; }
		}

		#endregion

		#region IRegion Members


		/// <summary>
		/// Top-level regions use their own name. A region in a state with several regions appends
		/// its name to the state's, and a sole region borrows the state's name. For example, vertex
		/// B in sole region R of state A in top-level region SM is SM.A.B, but it is SM.A.R.B when
		/// A has two regions.
		/// </summary>
		public string FullStatemachineName
		{
			get
			{
				if (IsTopLevel)
					return Name;
				else if(Container.Regions.Count > 1)
					return Container.FullStatemachineName + '.' + Name;
				else
					return Container.FullStatemachineName;
				
			}
		}

		public IPseudostate InitialState
		{
			get { return m_InitialState; }
		}


		public IStateNamedCollection States
		{
			get { return m_States; }
		}

		public ITransitionCollection Transitions
		{
			get { return m_Transitions; }
		}

		public IVertexCollection Vertexes
		{
			get { return m_Vertexes; }
		}

		#endregion

		#region IEcoRegion Members


		/// <summary>
		/// Installs the region under its full name, then each vertex, which recurses into nested
		/// regions.
		/// </summary>
		public void InitializePartialNameDictionary(PartialNameDictionary vertexNameDictionary, PartialNameDictionary regionNameDictionary)
		{
			regionNameDictionary.Install(FullStatemachineName, this);
			foreach (VertexImpl vertex in m_Vertexes)
			{
				vertex.InitializePartialNameDictionary(vertexNameDictionary, regionNameDictionary);
			}
		}

        #endregion

        #region IRegion Members

        /// <summary>
        /// A vertex whose name is already present is reported and left out of the collection.
        /// </summary>
        public void AddVertex(IVertex vertex, IErrorLogger errorLogger)
        {
            if (m_Vertexes.GetItemByName(vertex.Name) == null)
                m_Vertexes.Add(vertex);
            else
                errorLogger.InitializationError(true, Interfaces.InterfacesStringRes.sMultipleVertextesSameName(FullStatemachineName, vertex.Name));
        }

        #endregion

        #region IRegion Members

        public void AddTransition(ITransition transition)
        {
            m_Transitions.Add(transition);
        }

        #endregion

        #region IRegion Members


        public bool IsTopLevel
        {
            get { return m_IsTopLevel; }
        }
        #endregion

        #region IEcoRegion Members

        public void PostEcoifySanityCheck(StateMachineImpl stateMachine)
        {
            foreach (VertexImpl vertex in Vertexes)
            {
                vertex.PostEcoifySanityCheck(stateMachine);
				// Relies on HasUntriggeredOutgoing, which Ecoify sets. A final state in a nested
				// region requires the enclosing state to have an untriggered outgoing transition.
				if (vertex.EcoVertex.IsFinalState && !m_IsTopLevel && !((Container as IState)).HasUntriggeredOutgoing)
					stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sNoUnguardedExitStateFromRegionToFinal(FullStatemachineName, Container.FullStatemachineName));
            }
            foreach (TransitionImpl transition in Transitions)
            {
                transition.PostEcoifySanityCheck(stateMachine);
            }
        }
        #endregion
	}
}
