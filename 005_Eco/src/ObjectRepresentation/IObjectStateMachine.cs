#region Using directives

using Eco.Subscription;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This is the interface that provides the operations for an instance of StateMachine to reach the state of its objects. A StateMachine object is used to determine what operations are legal and what its current state is. It is also used to trigger events on the state diagram of the StateMachine.
	///
	/// Note that it is only the simplestate of the region that determines if the triggers are present. No trigger is enabled for the compositestates of the regions in which the simple state resides. 
	///</summary>
	public interface IObjectStateMachine
	{
		/// <summary>
		/// See <see cref="IObjectStateMachine"/>.
		/// </summary>
		IObjectInstance Owner
		{
			// The object that this state machine belongs to.
			get;
		}

		/// <summary>
		/// See <see cref="IObjectStateMachine"/>.
		/// </summary>
		IStateMachine StateMachine
		{
			// The model definition of the state machine.
			get;
		}

		/// <summary>
		/// Propagates a trigger for the object. This might not mean that process-flow is executed at once.
		/// see <see cref="ITrigger.TriggerMode"/>
		/// </summary>
		/// <param name="trigger">The trigger to be propagated.</param>
		/// <param name="parameters">The parameters given at trigger.</param>
		/// <returns>Result from the trigger route</returns>
		object Trigger( ITrigger trigger, object[] parameters );

		/// <summary>
		/// Propagates a trigger for the object. This might not mean that process-flow is executed at once.
		/// see <see cref="ITrigger.TriggerMode"/>
		/// </summary>
		/// <param name="trigger">The trigger to be propagated.</param>
		/// <param name="parameters">The parameters given at trigger.</param>
		/// <returns>Result from the trigger route</returns>
		IElement Trigger( ITrigger trigger, IElement[] parameters);

		/// <summary>
		/// Propagates a trigger for the object. This might not mean that process-flow is executed at once.
		/// see <see cref="ITrigger.TriggerMode"/>
		/// </summary>
		/// <param name="triggerName">The name of the trigger to be propagated.</param>
		/// <param name="parameters">The parameters given at trigger.</param>
		/// <returns>Result from the trigger route</returns>
		object Trigger(string triggerName, object[] parameters);

		/// <summary>
		/// Propagates a trigger for the object. This might not mean that process-flow is executed at once.
		/// see <see cref="ITrigger.TriggerMode"/>
		/// </summary>
		/// <param name="triggerName">The name of the trigger to be propagated.</param>
		/// <param name="parameters">The parameters given at trigger.</param>
		/// <returns>Result from the trigger route</returns>
		IElement Trigger( string triggerName, IElement[] parameters);

		/// <summary>
		/// Determines if the trigger is possible to fire (all guards are true).
		/// </summary>
		/// <param name="trigger">The trigger in question. The first transition found is tested am any others ignored.</param>
		/// <param name="parameters">Parameters of the trigger.</param>
		bool CanTrigger( ITrigger trigger, object[] parameters );

		/// <summary>
		/// Determines if the trigger is possible to fire (all guards are true).
		/// </summary>
		/// <param name="trigger">The trigger in question. The first transition found is tested am any others ignored.</param>
		/// <param name="parameters">Parameters of the trigger.</param>
		bool CanTrigger( ITrigger trigger, IElement[] parameters );

		/// <summary>
		/// Determines if the trigger is possible to fire (all guards are true).
		/// </summary>
		/// <param name="trigger">The trigger in question. The first transition found is tested; multiple transitions are ignored.</param>
		/// <param name="parameters">Parameters of the trigger.</param>
		/// <param name="reevaluateSubscriber">Subscriber that gets reevaluated.</param>
		/// <param name="resubscribeSubscriber">Subscriber that gets resubscribed..</param>
		bool CanTrigger( ITrigger trigger, IElement[] parameters, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber );

		/// <summary>
		/// Determines if the trigger is possible to fire (all guards are true).
		/// </summary>
		/// <param name="triggerName">The name of the trigger in question. The first transition found is tested am any others ignored.</param>
		/// <param name="parameters">Parameters of the trigger.</param>
		bool CanTrigger( string triggerName, object[] parameters);

		/// <summary>
		/// Determines if the trigger is possible to fire (all guards are true).
		/// </summary>
		/// <param name="triggerName">The name of the trigger in question. The first transition found is tested am any others ignored.</param>
		/// <param name="parameters">Parameters of the trigger.</param>
		bool CanTrigger( string triggerName, IElement[] parameters );

		/// <summary>
		/// Gets the states in the entire statemachine.
		/// The instance should be in the state that is queried for.
		/// </summary>
		/// <param name="filter">A filtering enum for filtering the result.</param>
		IStateCollection GetStates(StateFilter filter);

		/// <summary>
		/// Gets the set of states in a given region. The instance should be in one of the states that are returned.
		/// </summary>
		/// <param name="region">The region. Is relevant to use with simple and composite states only.</param>
		/// <param name="filter">A filtering enum for filtering the result.</param>
		IStateCollection GetStates(IRegion region, StateFilter filter);

		/// <summary>
		/// Gets the set of states in a given region. The instance should be in one of the states that are returned.
		/// </summary>
		/// <param name="regionName">The name of the region.</param>
		/// <param name="filter">A filtering enum for filtering the result.</param>
		IStateCollection GetStates(string regionName, StateFilter filter);

		/// <summary>
		/// Retrives all triggers of the object's state machine. Because of TriggerMode some of the triggers could be ignored at this moment.
		/// </summary>
		ITriggerCollection GetTriggers();

		/// <summary>
		/// Retrives all triggers of a certain region. Because of TriggerMode some of the triggers could be ignored at this moment.
		/// </summary>
		/// <param name="region">The region to get triggers from.</param>
		ITriggerCollection GetTriggers(IRegion region);

		/// <summary>
		/// Retrives all triggers of a certain region. Because of TriggerMode some of the triggers could be ignored at this moment.
		/// </summary>
		/// <param name="regionName">The name of the region to get triggers from.</param>
		ITriggerCollection GetTriggers(string regionName);

		/// <summary>
		/// Gets the set of possible transitions during the current state and triggermode.
		/// </summary>
		ITransitionCollection GetTransitions();

		/// <summary>
		/// Gets the set of possible transitions in a given region during the current state and triggermode.
		/// </summary>
		/// <param name="region">The region.</param>
		ITransitionCollection GetTransitions(IRegion region);

		/// <summary>
		/// Gets the set of possible transitions in a given region during the current state and triggermode.
		/// </summary>
		/// <param name="regionName">The name of the region.</param>
		ITransitionCollection GetTransitions(string regionName);

		/// <summary>
		/// Checks if a state is one of the current states.
		/// </summary>
		/// <param name="state">The state to check for. (May not be a composite state, for that, use <see cref="IsInRegion"/>. )</param>
		/// <returns>True, if the object's statemachine is in the state.</returns>
		bool IsInState(IState state);

		/// <summary>
		/// Checks if a state is one of the current states.
		/// </summary>
		/// <param name="stateName">Name of the state.</param>
		/// <returns>True, if the object's statemachine is in the state.</returns>
		bool IsInState(IStateName stateName);

		/// <summary>
		/// Checks if a state is one of the current states.
		/// </summary>
		/// <param name="stateName">The name of the state. (May not be a composite state, for that, use <see cref="IsInRegion"/>. )</param>
		/// <returns>True, if the object's statemachine is in the state.</returns>
		bool IsInState(string stateName);

		/// <summary>
		/// Checks if the object's statemachine is in one of the substates of this (or any other) region.
		/// Is used on both regions of composite sates and orthogonal compositestates.
		/// see <see cref="IsInState"/>.
		/// </summary>
		/// <param name="region">The region in which to check.</param>
		/// <returns>True, if the object's statemachine is in a state in the given region.</returns>
		bool IsInRegion(IRegion region);

		/// <summary>
		/// Checks if the object's statemachine is in one of the substates of this (or any other) region.
		/// Is used on both regions of composite sates and orthogonal compositestates.
		/// see <see cref="IsInState"/>.
		/// </summary>
		/// <param name="regionName">The name of the region in which to check.</param>
		/// <returns>True, if the object's statemachine is in a state in the given region.</returns>
		bool IsInRegion(string regionName);

		/// <summary>
		/// See <see cref="IObjectStateMachine"/>.
		/// </summary>
		/// <param name="regionName">See <see cref="IObjectStateMachine"/>.</param>
		IRegion RegionByName(string regionName);

		/// <summary>
		/// See <see cref="IObjectStateMachine"/>.
		/// </summary>
		/// <param name="stateName">See <see cref="IObjectStateMachine"/>.</param>
		IState StateByName(string stateName);

		/// <summary>
		/// See <see cref="IObjectStateMachine"/>.
		/// </summary>
		/// <param name="subscriber">See <see cref="IObjectStateMachine"/>.</param>
		void SubscribeToState(ISubscriber subscriber);

	}
}
