/*
 * Base of states and pseudostates. Each vertex registers itself in its region when constructed,
 * keeps its incoming and outgoing transitions, and builds its full name from its region's. Ecoify
 * records the top simple region and whether any outgoing transition lacks a trigger.
 * PostEcoifySanityCheck then reports to the state machine repeated unguarded triggers, mixed
 * triggered and untriggered exits, and loops of triggerless transitions.
 */
using System;
using System.Collections.Generic;

namespace Eco.UmlRt.Impl
{
	public abstract class VertexImpl : UmlRtElement, IEcoVertex
	{
        #region Instance fields

        private readonly TransitionCollection m_Outgoing = new TransitionCollection();
        private readonly TransitionCollection m_Incoming = new TransitionCollection();
        private IRegion m_TopSimpleRegion = null;

        private readonly IRegion m_Container;

        /// <summary>
        /// Set in Ecoify and never cleared, so it stays true once any untriggered outgoing
        /// transition has been seen.
        /// </summary>
        private bool m_HasUntriggeredOutgoing = false;
        #endregion

        #region Instance properties

        public TransitionCollection OutgoingImpl
        {
            get { return m_Outgoing; }
        }

        public TransitionCollection IncomingImpl
        {
            get { return m_Incoming; }
        }
        #endregion
    

		#region Constructors and initializers

		/// <summary>
		/// Registration happens here, so a vertex whose name is taken is still created but does not
		/// appear in the region's collection.
		/// </summary>
		public VertexImpl(RegionImpl container, string name, IErrorLogger errorLogger)
			: base(name)
        {
			m_Container = container;
			container.AddVertex(this, errorLogger);
        }
		#endregion

        #region IVertex Members

        public abstract void InitializePartialNameDictionary(PartialNameDictionary vertexNameDictionary, PartialNameDictionary regionNameDictionary);

        public IRegion Container
		{
			get { return m_Container; }
		}

		#endregion

        #region IVertex Members

        public ITransitionCollection Outgoing
        {
            get { return m_Outgoing; }
        }

        public ITransitionCollection Incoming
        {
            get { return m_Incoming; }
        }

        public string FullStatemachineName
        {
            // For example, vertex B in a region named SM.A is SM.A.B.
            get { return Container.FullStatemachineName + '.' + Name; }
        }

        #endregion

        #region IEcoVertex Members

        public virtual void Ecoify(StateMachineImpl stateMachine, IAttribute stateAttribute, IRegion variableDefiningRegion, IRegion topSimpleRegion)
        {
            foreach (ITransition transition in Outgoing)
                if (transition.Trigger == null)
                    m_HasUntriggeredOutgoing = true;
            m_TopSimpleRegion = topSimpleRegion;
        }

        public virtual void PostEcoifySanityCheck(StateMachineImpl stateMachine)
        {
            // Maps each distinct trigger, or NullTriggerRepresentative for no trigger, to
            // oneRepresentative or multipleRepresentative.
            Dictionary<object, object> triggerCategories = new Dictionary<object, object>(Outgoing.Count);
	        

            object oneRepresentative = new object();
            object NullTriggerRepresentative = new object();
            object multipleRepresentative = new object();
            // Trigger categories are
            // oneRepresentative: a distinct trigger, for only one transition
            // multipleRepresentative: a distinct trigger, for multiple transitions
            // and NullTriggerRepresentative, for the null trigger
            // in passing, also notice if any unguarded transitions don't have a trigger

            bool unguardedTriggerlessTransition = false;
            // Triggers X, X and none give X mapped to multipleRepresentative and
            // NullTriggerRepresentative mapped to oneRepresentative, which makes two categories
            // for three transitions.
            foreach (ITransition transition in Outgoing)
            {
                object trigger = (transition.Trigger != null)? transition.Trigger : NullTriggerRepresentative;
                if (triggerCategories.ContainsKey(trigger))
                    triggerCategories[trigger] = multipleRepresentative;
                else
                    triggerCategories[trigger] = oneRepresentative;

                // A transition with no trigger and an empty guard body is noted for the
                // mixed-trigger check below.
                if (transition.Trigger == null && transition.Guard.Body == "")
                    unguardedTriggerlessTransition = true;
            }

			// Check for multiple unguarded transitions with same trigger
			if (Outgoing.Count != triggerCategories.Count)
			{
				// Entered only when some trigger repeats, since categories are then fewer than
				// transitions. Each transition with a repeated trigger and an empty guard body is
				// reported, so two unguarded X transitions give two reports.
				foreach (ITransition transition in Outgoing)
				{
					object trigger;
					string triggerName;
					if (transition.Trigger != null)
					{
						trigger = transition.Trigger;
						triggerName = transition.Trigger.Name;
					}
					else
					{
						trigger = NullTriggerRepresentative;
						triggerName = "<None>";
					}
					if (triggerCategories.ContainsKey(trigger) && (multipleRepresentative == triggerCategories[trigger]) && transition.Guard.Body == "")
					{
						stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sMultipleUnguardedTransitionsForTrigger(FullStatemachineName, triggerName));
					}
				}
			}

			// Check for mixture of triggered and untriggered
			//  transitions
			if (triggerCategories.ContainsKey(NullTriggerRepresentative) &&
                    unguardedTriggerlessTransition != false &&
					triggerCategories.Count > 1 &&
					!((this is IState) && (this as IState).Regions.Count > 0))
			{
				// Reported when an untriggered, unguarded exit sits beside triggered transitions,
				// except on states that own regions.
				stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sTransitionsWithAndWithoutTriggers(FullStatemachineName));
			}
			
			// Check the triggerless transitions don't form a loop
			Dictionary<IVertex, IVertex> visited = new Dictionary<IVertex, IVertex>();
			// Breadth-first walk along triggerless transitions only; triggered ones are dequeued
			// and dropped.
			Queue<ITransition> forLater = new Queue<ITransition>();
			foreach (ITransition transition in Outgoing)
			{
                forLater.Enqueue(transition);
			}
			while (forLater.Count > 0)
			{
				ITransition transition = forLater.Dequeue();
				if (transition.Trigger == null)
				{
					// Reaching this vertex again by full name closes a triggerless loop. The
					// visited map keeps the walk from cycling through loops that do not include
					// it.
					if (transition.Target.FullStatemachineName == FullStatemachineName)
						stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sTriggerlessTransitionsFormLoopFromState(FullStatemachineName));
					else if (!visited.ContainsKey(transition.Target))
					{
						visited[transition.Target] = transition.Target;
						// All outgoing transitions of the target are queued and filtered on
						// dequeue. For example, untriggered A to B and B to A report a loop from
						// A.
						foreach (ITransition cascadeTransition in transition.Target.Outgoing)
						{
							forLater.Enqueue(cascadeTransition);
						}
					}
				}
			}
           }

        public IEcoVertex EcoVertex
        {
            get { return this; }
        }


        /// <summary>
        /// Meaningful only after Ecoify; RegionImpl's final-state check reads it.
        /// </summary>
        public bool HasUntriggeredOutgoing
        {
            get { return m_HasUntriggeredOutgoing; }
        }

        public virtual bool IsFinalState
        {
            get {return false; }
        }

        public IRegion TopSimpleRegion
        {
            get { return m_TopSimpleRegion; }
        }

		#endregion
		
	}
}
