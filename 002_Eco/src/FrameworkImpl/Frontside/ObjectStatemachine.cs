using System;
using System.Collections;
using System.Text;
using Eco.Interfaces;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Subscription;
using Eco.UmlRt;
using Eco.UmlRt.Impl;

namespace Eco.FrameworkImpl.Frontside
{
  /// <summary>
  /// A wrapper for a state machine, it manages the execution of the finite state machine and parsing of guards and actions
  /// </summary>
  public class ObjectStateMachine: IObjectStateMachine
  {
    private readonly IOclService m_OclService = null;
    private readonly IActionLanguageService m_ActionService = null;
    private readonly IVariableFactoryService m_VariableFactoryService = null;
    private readonly IStateMachine m_StateMachine = null;
    private readonly IStateMachineAccess m_StateMachineAccess = null;

    private struct TriggerResult
    {
      public ITransition Transition;
      public IElement EffectResult;
    }

    /// <summary>
    /// Constructs an instance (one for each Content instance) of a statemachine execution
    /// </summary>
    /// <param name="stateMachineAccess">Access to the instance owning this statemachine</param>
    public ObjectStateMachine(IStateMachineAccess stateMachineAccess)
    {
      m_StateMachineAccess = stateMachineAccess;
      IObjectInstance instance = stateMachineAccess.GetOwner();

      m_OclService = ((IElement)instance).ServiceProvider.GetEcoService<IOclService>();
      m_ActionService = ((IElement)instance).ServiceProvider.GetEcoService<IActionLanguageService>();
      m_VariableFactoryService = ((IElement)instance).ServiceProvider.GetEcoService<IVariableFactoryService>();

      m_StateMachine = ((IObjectContainer)instance).UmlClass.StateMachine;
      // The class must define a state machine. Without one, every other member would dereference
      // null.
      if (m_StateMachine == null)
        throw new InvalidOperationException(string.Format("Class {0} does not have an associated statemachine", ((IObjectContainer) instance).UmlClass.Name));
    }

    /// <summary>
    /// The instance owning this finite state machine
    /// </summary>
    public IObjectInstance Owner
    { get { return m_StateMachineAccess.GetOwner(); } }

    /// <summary>
    /// Is the supplied state a valid active state
    /// </summary>
    /// <param name="state">The state</param>
    /// <returns>True if the instance is in the supplied state, otherwise false</returns>
    public bool IsInState(IState state)
    {
      // A state with a single region is active when any of its substates is active. Orthogonal
      // states are instead checked against every stored attribute value in their representation.
      if (state.Regions.Count == 1)
        return IsInRegion(state.Regions[0]);

      // ok this state has orthogonal regions, iterate through each representation part
      foreach(IStateRepresentationPart part in state.Representation)
      {
        object val = Owner.Properties[part.Attribute].AsObject;

        // Attribute values are compared with Equals, so they must be of the same runtime type as
        // the values stored in the representation.
        if (val == null || !val.Equals(part.Value))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Gets a all the valid triggers from active states (ignoring guards and parameters)
    /// </summary>
    /// <returns>All triggers</returns>
    public ITriggerCollection GetTriggers()
    { return GetTriggers(GetStates(StateFilter.All)); }

    /// <summary>
    /// Try execute a trigger on the statemachine
    /// </summary>
    /// <param name="trigger">The trigger (event)</param>
    /// <param name="parameters">The parameters to the trigger</param>
    /// <returns>The value of the return part of the (first) effect, or NULL if no effect</returns>
    /// <exception cref="NoTransitionException">Can't find a transition for this trigger from the current state</exception>
    public object Trigger(ITrigger trigger, object[] parameters)
    {
      IElement retVal = Trigger(trigger, MakeElementArray(parameters));
      return retVal != null ? retVal.AsObject : null;
    }

    /// <summary>
    /// Gets a collection of all valid triggers (event), ignores parameters/guard values but filters out triggers that is not available in current state
    /// </summary>
    /// <param name="region">The region to get events for</param>
    /// <returns>Valid triggers in the current region</returns>
    public ITriggerCollection GetTriggers(IRegion region)
    { return GetTriggers(GetStates(region, StateFilter.All)); }

    /// <summary>
    /// Check if statemachine can trigger a transition from current state(s)
    /// </summary>
    /// <param name="trigger">The trigger to try</param>
    /// <param name="parameters">The parameters that will be passed to the Trigger</param>
    /// <returns>True if the trigger can be executed</returns>
    public bool CanTrigger(ITrigger trigger, object[] parameters)
    { return CanTrigger(trigger, MakeElementArray(parameters)); }

    private void AddStates(StateCollection list, IRegion region, StateFilter filter)
    {
      IStateCollection states = null;

      // if filter demands traversing inside of the state - add state with all it's sub-states
      if ((filter & StateFilter.Recursive) == StateFilter.Recursive)
        states = region.AllStates;
      else
        states = region.States;

      foreach(IState state in states)
      {
        // With Traverse, nested active states are included as well, so one region can contribute
        // several states, such as a composite state and its active substate.
        if(FilterState(state, filter) && IsInState(state))
          list.Add(state);
      }
    }

    /// <summary>
    /// Is the region active
    /// </summary>
    /// <param name="region">The region to check</param>
    /// <returns>True if the instance is in an active state within the region</returns>
    public bool IsInRegion(IRegion region)
    {
      foreach(IState state in region.States)
      {
        if (IsInState(state))
          return true;
      }
      return false;
    }

    private static object s_TrueBoolean = (object)true;
    private bool CanTrigger(ITrigger trigger, IElement[] parameters, ISubscriber reevaluateSubscriber,
      ISubscriber resubscribeSubscriber, ICollection States)
    {
      IExternalVariableList variables = MakeVariableList(trigger, parameters);
      foreach(IState state in States)
      {
        foreach(ITransition transition in state.Outgoing)
        {
          if(transition.Trigger == trigger && CheckGuard(transition, variables, reevaluateSubscriber, resubscribeSubscriber))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Evaluates the guard for the transition and returns true if the guard evaluates
    /// </summary>
    /// <param name="transition">The transition rule</param>
    /// <param name="variables">context parameters for the guard</param>
    /// <returns>True if the guard can be true</returns>
    private bool CheckGuard(ITransition transition, IExternalVariableList variables, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      // An empty guard always passes and is never evaluated, so it adds no subscriptions.
      if (string.IsNullOrEmpty(transition.Guard.Body)) return true;
      // Only the boxed value true counts as passing. A null result or any value that is not
      // boolean fails the guard.
      return s_TrueBoolean.Equals(m_OclService.EvaluateAndSubscribe(m_StateMachineAccess.GetOwner(), variables, transition.Guard.Body, reevaluateSubscriber, resubscribeSubscriber).AsObject);
    }

    /// <summary>
    /// Executes the transition and returns the value of the return part of the (first) effect, or NULL if no effect
    /// </summary>
    /// <param name="transition">The transition rule</param>
    /// <param name="variables">context parameters for the action</param>
    /// <returns>The value of the return part of the (first) effect, or NULL if no effect</returns>
    private IElement PerformTransition(ITransition transition, IExternalVariableList variables)
    {
      IState toState = (IState)transition.Target;
      IState fromState = transition.Source as IState;

      // by default the container to enter is the target state
      IRegionContainer outatostate = toState;
      IRegion region = ((IVertex)toState).Container;

      //this only applies for transitions across different regions
      if (transition.Source.Container != transition.Target.Container)
      {
        foreach (IState state in transition.Source.Container.States)
        {
          if (state.Contains(toState))
          {
            outatostate = state;
            region = transition.Source.Container;
            break;
          }
        }
      }

      // first exit the outer most state - only if the from state exists
      if(fromState != null)
        ExitState(fromState, fromState, region);

      IElement value = null;
      // only execute action if there are any, otherwise the debugger shows lines for nothing
      if (transition.Effect.Body != "")
        value = m_ActionService.Evaluate(m_StateMachineAccess.GetOwner(), transition.Effect.Body, variables);

      // now go into the inner states
      EnterContainer(outatostate, toState);

      return value;
    }

    /// <summary>
    /// Filters a state
    /// </summary>
    /// <param name="state">The state</param>
    /// <param name="filter">The filter to evaluate</param>
    /// <returns>True if the states matches, otherwise false</returns>
    public static bool FilterState(IState state, StateFilter filter)
    {
      if (state.IsSimple)
        return (filter & StateFilter.Simple) == StateFilter.Simple;
      else
        if (state.IsOrthogonal)
          return (filter & StateFilter.Orthogonal) == StateFilter.Orthogonal;
        else
          return (filter & StateFilter.SingleComposite) == StateFilter.SingleComposite;
    }

    /// <summary>
    /// Gets the available triggers from a collection of states
    /// </summary>
    /// <param name="states">The states</param>
    /// <returns>The collection of valid (method) triggers</returns>
    private ITriggerCollection GetTriggers(IStateCollection states)
    {
      TriggerCollection collection = new TriggerCollection();
      foreach (ITransition transition in GetTransitions(states))
      {
        // Transitions with no trigger (completion transitions) are left out, and a trigger reached
        // from several states is listed only once.
        if (transition.Trigger != null && !collection.Contains(transition.Trigger))
          collection.Add(transition.Trigger);
      }
      return collection;
    }

    private ITransitionCollection GetTransitions(IStateCollection states)
    {
      TransitionCollection collection = new TransitionCollection();
      foreach (IState state in states)
      {
        foreach(ITransition transition in state.Outgoing)
        {
          collection.Add(transition);
        }
      }
      return collection;
    }

    public ITransitionCollection GetTransitions(IRegion region)
    { return GetTransitions(GetStates(region, StateFilter.All)); }

    public ITransitionCollection GetTransitions()
    {
      return GetTransitions(GetStates(StateFilter.All));
    }

    private IExternalVariableList MakeVariableList(ITrigger trigger, IElement[] parameters)
    {
      IModifiableVariableList variables = m_VariableFactoryService.CreateVariableList();
      if ((trigger is IMethodTrigger))
      {
        IMethod method = ((IMethodTrigger)trigger).Method;

        if (method.Parameters.Count != parameters.Length)
          throw new InvalidOperationException(InterfacesStringRes.sWrongParamCount(method.Name, parameters.Length, method.Parameters.Count));

        // Actual parameters are matched to formal ones by position, so callers must pass them in
        // declaration order. A trigger that is not a method trigger ignores the parameters and
        // gets an empty variable list.
        for (int i = 0; i < method.Parameters.Count; i++)
        {
          IParameter formalparam = method.Parameters[i];
          IElement actualparam = parameters[i];
          // A value is type-checked when it is non-null or carries a defined UML type, so a plain
          // null reference of undefined type passes for any formal parameter type.
          if ((actualparam.AsObject != null || !actualparam.UmlType.IsSame(actualparam.UmlType.TypeSystem.PredefinedTypes.NullType)) && !(formalparam.Type.ObjectType.IsInstanceOfType(actualparam.AsObject)))
            throw new InvalidOperationException(InterfacesStringRes.sInvalidParamType(method.Name, i, formalparam.Name, formalparam.Type.Name, actualparam.UmlType.Name));

          variables.Add(formalparam.Name, actualparam);
        }
      }
      return variables;
    }

    /// <summary>
    /// Get all active states
    /// </summary>
    /// <param name="region">The parent region</param>
    /// <param name="filter">The filter to apply when collecting the active states</param>
    /// <returns>A collection of states that matches the filter</returns>
    public IStateCollection GetStates(IRegion region, StateFilter filter)
    {
      StateCollection collection = new StateCollection();
      AddStates(collection, region, filter);
      return collection;
    }

    /// <summary>
    /// Gets all active states
    /// </summary>
    /// <param name="filter">The filter to apply when collecting the active states</param>
    /// <returns>A collection of states that matches the filter</returns>
    public IStateCollection GetStates(StateFilter filter)
    {
      StateCollection collection = new StateCollection();
      foreach(IRegion region in Owner.UmlClass.StateMachine.Regions)
      {
        AddStates(collection, region, filter);
      }
      return collection;
    }

    /// <summary>
    /// Gets a state (if the state exists) by name
    /// </summary>
    /// <param name="name">The name of the state</param>
    /// <returns>The state</returns>
    /// <exception cref="ArgumentException">The named state does not exist in this statemachine</exception>
    public IState StateByName(string name)
    {
      IState state = m_StateMachine.GetVertexByPartialName(name) as IState;
      if (state == null)
        throw new ArgumentException(InterfacesStringRes.sUnknownStateName(name), "Name");

      return state;
    }

    /// <summary>
    /// Gets a region (if the region exists) by name
    /// </summary>
    /// <param name="name">The name of the region</param>
    /// <returns>The name of the region</returns>
    /// <exception cref="ArgumentException">The named region does not exist in this statemachine</exception>
    public IRegion RegionByName(string name)
    {
      IRegion region = m_StateMachine.GetRegionByPartialName(name);
      if (region == null)
        throw new ArgumentException(InterfacesStringRes.sUnknownRegionName(name), "Name");
      return region;
    }

    /// <summary>
    /// Try execute a method or event on the state machine
    /// </summary>
    /// <param name="triggerName">The name of the trigger</param>
    /// <param name="parameters">The parameters to the trigger</param>
    /// <returns>The value of the return part of the (first) effect, or NULL if no effect</returns>
    /// <exception cref="NoTransitionException">Can't find a transition for trigger from current state</exception>
    public object Trigger(string triggerName, object[] parameters)
    { return Trigger(TriggerByName(triggerName), parameters); }

    /// <summary>
    /// Gets a trigger (if it exists) by name
    /// </summary>
    /// <param name="name">The name of the trigger</param>
    /// <returns>The trigger</returns>
    /// <exception cref="ArgumentException">The named trigger does not exist in this statemachine</exception>
    public ITrigger TriggerByName(string name)
    {
      ITrigger trigger = m_StateMachine.GetTriggerByName(name);

      if (trigger == null)
        throw new ArgumentException(InterfacesStringRes.sUnknownTriggerName(name), "name");
      return trigger;
    }

    /// <summary>
    /// Check if statemachine can trigger a transition from current state(s)
    /// </summary>
    /// <param name="triggerName">The trigger name to try</param>
    /// <param name="parameters">The parameters that will be passed to the Trigger</param>
    /// <returns>True if the trigger can be executed</returns>
    public bool CanTrigger(string triggerName, object[] parameters)
    { return CanTrigger(TriggerByName(triggerName), parameters); }

    /// <summary>
    /// Gets all active states in a region
    /// </summary>
    /// <param name="regionName">The region name</param>
    /// <param name="Filter">The filter to use</param>
    /// <returns>A collection of states that matches the filter</returns>
    /// <exception cref="ArgumentException">The named region does not exist in this statemachine</exception>
    public IStateCollection GetStates(string regionName, StateFilter Filter)
    { return GetStates(RegionByName(regionName), Filter); }

    /// <summary>
    /// Gets all valid triggers in a region (ignoring method/state parameters/guards), filters out triggers that is not available in current state
    /// </summary>
    /// <param name="regionName">The region name</param>
    /// <returns>The collection of valid trigger to use in current state</returns>
    /// <exception cref="ArgumentException">The named region does not exist in this statemachine</exception>
    public ITriggerCollection GetTriggers(string regionName)
    { return GetTriggers(RegionByName(regionName)); }

    /// <summary>
    /// Is the named state a valid active state
    /// </summary>
    /// <param name="stateName">The name of the state</param>
    /// <returns>True if a state with supplied name is active</returns>
    public bool IsInState(string stateName)
    { return IsInState(StateByName(stateName)); }

    /// <summary>
    /// Is the state a valid active state
    /// </summary>
    /// <param name="stateName">The state name</param>
    /// <returns>True if a state with supplied name is active</returns>
    public bool IsInState(IStateName stateName)
    { return IsInState(stateName.Name); }

    /// <summary>
    /// Is the region active
    /// </summary>
    /// <param name="regionName">The name of the region to check</param>
    /// <returns>True if the instance is in an active state within the named region</returns>
    public bool IsInRegion(string regionName)
    { return IsInRegion(RegionByName(regionName)); }

    /// <summary>
    /// Gets all the transitions in a region
    /// </summary>
    /// <param name="regionName">The name of the region to check</param>
    /// <returns>All transitions in active states in the region</returns>
    public ITransitionCollection GetTransitions(string regionName)
    { return GetTransitions(RegionByName(regionName)); }

    /// <summary>
    /// Initializes the statemachine, transitioning into the initial state and 
    /// executing actions required to get into the state
    /// </summary>
    public void InitializeObject()
    { EnterContainer(m_StateMachine, null); }

    /// <summary>
    /// The statemachine
    /// </summary>
    public IStateMachine StateMachine
    { get { return m_StateMachine; } }

    /// <summary>
    /// Subscribe to all active states in this finite state machine
    /// </summary>
    /// <param name="subscriber">The subscriber to be notified whenever the state changes</param>
    public void SubscribeToState(ISubscriber subscriber)
    {
      foreach (IAttribute attribute in m_StateMachine.AllStateAttributes)
      {
        Owner.Properties[attribute].SubscribeToValue(subscriber);
      }
    }

    private IElement[] MakeElementArray(object[] parameters)
    {
      IElement[] retVal = new IElement[parameters.Length];

      for (int i = 0; i < parameters.Length; i++)
      {
        // A null argument becomes the factory's null reference and not a constant, so it has no
        // defined type and passes the type check in MakeVariableList.
        if (parameters[i] == null) retVal[i] = m_VariableFactoryService.NullReference;
        else retVal[i] = m_VariableFactoryService.CreateConstant(parameters[i]);
      }

      return retVal;
    }

    public IElement Trigger(ITrigger trigger, IElement[] parameters)
    {
      bool atLeastOneTransition = false;

      m_StateMachineAccess.UndoService.StartTransaction();
      try
      {
        IElement returnValue = null;
        foreach (IState state in GetStates(StateFilter.All))
        {
          // The variable list is rebuilt for every active state, so each region's guards and
          // actions see the same fresh parameter variables.
          TriggerResult result = InternalTrigger(state, trigger, MakeVariableList(trigger, parameters), false);
          // The trigger succeeds if any one active state (one per orthogonal region, for instance)
          // takes a transition. States that have no matching transition are skipped without error.
          // Only the first transition taken sets the result, so with several active states the
          // caller gets the effect value of that first transition.
          if (result.Transition != null && !atLeastOneTransition)
            returnValue = result.EffectResult;
          atLeastOneTransition = result.Transition != null || atLeastOneTransition;
        }

        // Reached only after every active state was tried, so the rollback below also undoes
        // effects that other regions had already run.
        if (!atLeastOneTransition)
        {
          StringBuilder TmpString = new StringBuilder();
          foreach(IState state in GetStates(StateFilter.All))
          {
            if (TmpString.Length != 0)
              TmpString.Append(", ");
            TmpString.Append(state.Name);
          }
          throw new NoTransitionException(InterfacesStringRes.sNoTransition(trigger.Name, TmpString.ToString(), Owner.UmlClass.Name));
        }

        m_StateMachineAccess.UndoService.CommitTransaction();
        return returnValue;
      }
      catch (Exception)
      {
        m_StateMachineAccess.UndoService.RollbackTransaction();
        throw;
      }
    }

    /// <summary>
    /// Executes the named trigger
    /// </summary>
    /// <param name="triggerName">The trigger name</param>
    /// <param name="parameters">The parameters to the trigger</param>
    /// <returns>The value of the return part of the (first) effect, or NULL if no effect</returns>
    /// <exception cref="NoTransitionException">Can't find a transition for trigger from current state</exception>
    public IElement Trigger(string triggerName, IElement[] parameters)
    { return Trigger(TriggerByName(triggerName), parameters); }

    /// <summary>
    /// Check if statemachine can trigger a transition from current state(s)
    /// </summary>
    /// <param name="trigger">The trigger</param>
    /// <param name="parameters">The parameters</param>
    /// <returns>True if the machine can be triggered</returns>
    public bool CanTrigger(ITrigger trigger, IElement[] parameters)
    { return CanTrigger(trigger, parameters, null, null); }

    /// <summary>
    /// Check if statemachine can trigger a transition from current state(s)
    /// </summary>
    /// <param name="triggerName">The name of the trigger</param>
    /// <param name="parameters">The parameters</param>
    /// <returns>True if the machine can be triggered</returns>
    public bool CanTrigger(string triggerName, IElement[] parameters)
    { return CanTrigger(TriggerByName(triggerName), parameters); }

    /// <summary>
    /// Try execute a trigger on the state machine. The subscribers allow the caller
    /// to identify when the outcome would be changed by attribute changes
    /// </summary>
    /// <param name="trigger">The trigger (event)</param>
    /// <param name="parameters">The parameters to the trigger</param>
    /// <param name="resubscribeSubscriber">If the guards are dependent upon any inclusion/exclusion of attributes,
    /// states or transitions, they will notify this subscriber</param>
    /// <param name="reevaluateSubscriber">If the outcome of the guards are dependent upon any attributes,
    /// they will notify this subscriber</param>
    /// <returns>True if any of the transitions are valid</returns>
    public bool CanTrigger(ITrigger trigger, IElement[] parameters, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    { return CanTrigger(trigger, parameters, reevaluateSubscriber, resubscribeSubscriber, GetStates(StateFilter.All)); }

    /// <summary>
    /// Execute a transition from a given state and avoiding automatic non-triggered transitions
    /// </summary>
    /// <param name="vertex">The vertex to transition from</param>
    /// <param name="trigger">The trigger, or null for non-triggered transitions</param>
    /// <param name="variables">context parameters for guards and actions</param>
    /// <param name="mandatory">if the trigger is mandotory an exception is raised if no transition is triggered,
    /// this occurs for initalization</param>
    /// <returns>The transition taken and the result of its effect</returns>
    private TriggerResult InternalTrigger(IVertex vertex, ITrigger trigger, IExternalVariableList variables, bool mandatory)
    {
      // find the first trigger that's true
      TriggerResult retVal = new TriggerResult();
      string triggername = trigger != null ? trigger.Name : "";
      foreach(ITransition Transition in vertex.Outgoing)
      {
        // A null trigger matches only untriggered transitions. That is how completion and initial
        // transitions are found.
        bool found = (Transition.Trigger == trigger);

        //if they are null check the names
        if (!found && Transition.Trigger != null && trigger != null)
          found = (Transition.Trigger.Name == trigger.Name);

        // Every matching transition is checked rather than stopping at the first, so two guards
        // that are true at once raise AmbiguousTransitionException and are never resolved by model
        // order.
        if (found && CheckGuard(Transition, variables, null, null))
        {
          if (retVal.Transition != null)
            throw new AmbiguousTransitionException(InterfacesStringRes.sAmbiguousTransitionsForTrigger(vertex.FullStatemachineName, triggername, retVal.Transition.Guard.Body, Transition.Guard.Body));
          retVal.Transition = Transition;
        }
      }

      if (retVal.Transition == null)
      {
        // Mandatory is set for initial states and for completion after a final state, where being
        // left without any transition would leave the region with no active state.
        if (mandatory)
          throw new NoTransitionException(InterfacesStringRes.sNoValidInitialTransition(vertex.FullStatemachineName, Owner.UmlClass.Name));
        return retVal;
      }

      retVal.EffectResult = PerformTransition(retVal.Transition, variables);
      // let's see if we are moving into a state with a single non-triggered outgoing transition
      // in that case - go into that state
      IState targetstate = retVal.Transition.Target as IState;
      if (targetstate != null)
      {
        // Only simple states take their untriggered outgoing transition at once. Composite states
        // wait until their regions reach final states, which is handled in FinalStateReached.
        if (targetstate.HasUntriggeredOutgoing && targetstate.IsSimple)
          InternalTrigger(retVal.Transition.Target, null, m_VariableFactoryService.EmptyVariableList, false);

        // are we in a final state?
        if (targetstate.IsFinalState)
          FinalStateReached(targetstate as IFinalState);
      }
      return retVal;
    }

    /// <summary>
    /// Handle reaching a final state
    /// </summary>
    /// <param name="finalState">The state reached</param>
    private void FinalStateReached(IFinalState finalState)
    {
      // The container of the final state's region is either the owning state or the state machine
      // itself.
      IRegionContainer container = finalState.Container.Container;
      if (AllRegionsInFinalState(container))
      {
        IState state = container as IState;
        // does state have outgoing triggers? then transition into
        if (state != null && state.Outgoing.Count > 0)
          InternalTrigger(state, null, null, true);
        else if (state == null)
        {
          // no state, let's just delete.
          Owner.Delete();
        }
      }
    }

    /// <summary>
    /// Check if all regions of a given container is in a final state
    /// </summary>
    /// <param name="container">The container whose regions are checked</param>
    /// <returns>true if all outgoing regions are in final state</returns>
    private bool AllRegionsInFinalState(IRegionContainer container)
    {
      foreach(IRegion region in container.Regions)
      {
        IStateCollection states = GetStates(region, StateFilter.Simple | StateFilter.SingleComposite | StateFilter.Orthogonal);
        // A region counts as finished only when exactly one active state is found in it and that
        // state is final.
        if (states.Count != 1 || !states[0].IsFinalState)
          return false;
      }
      return true;
    }

    private void EnterContainer(IRegionContainer container, IState startState)
    {
      IState state = container as IState;
      if (state != null)
      {
        // update state attribute?
        if (container == startState)
        {
          m_StateMachineAccess.SetState(state);
        }

        if (state.Entry.Body != "")
          m_ActionService.Execute(m_StateMachineAccess.GetOwner(), state.Entry.Body);
      }

      // now activate all regions in container
      foreach(IRegion region in container.Regions)
      {
        // if startstate is not specified or not in the region, then enter the region.
        // otherwise only enter subregion above if startState is in current region
        if (startState == null || !region.AllStates.Contains(startState))
          InternalTrigger(region.InitialState, null, m_VariableFactoryService.EmptyVariableList, true);
        else
        {
          // The recursion continues only in the region that holds the target directly. Deeper
          // targets are reached through the outatostate chain built by PerformTransition.
          if (region.States.Contains(startState))
            EnterContainer(startState, startState);
        }
      }
    }

    /// <summary>
    /// Exits a state and all of it's sub-states and action effects (from inner to outer transition) - except if the targetRegions
    /// parents are the same regions.
    /// </summary>
    /// <param name="stateToExit">The state to exit action from</param>
    /// <param name="targetRegion">The region of the target state</param>
    /// <param name="source">The source state</param>
    private void ExitState(IState source, IState stateToExit, IRegion targetRegion)
    {
      // Inner regions are exited first, so exit actions run from innermost to outermost. The
      // region holding the source is skipped because the source is exited through the upward
      // recursion below.
      foreach(IRegion region in ((IRegionContainer)stateToExit).Regions)
      {
        if (!region.AllStates.Contains(source))
          ExitState(source, GetState(region), region);
      }

      string action = stateToExit.Exit.Body;

      if (action != "")
        m_ActionService.Execute(m_StateMachineAccess.GetOwner(), action);

      // Enclosing states are exited upward until the target's region is reached, so states shared
      // by the source and the target are never exited.
      if (((IVertex)stateToExit).Container != targetRegion && ((IVertex)stateToExit).Container.Container is IState)
        ExitState(source, ((IVertex)stateToExit).Container.Container as IState, targetRegion);
    }

    /// <summary>
    /// Get one active state in a region
    /// </summary>
    /// <param name="region">The region</param>
    /// <returns>An active state in the region</returns>
    public IState GetState(IRegion region)
    {
      StateCollection col = new StateCollection();
      // Traverse is not set, so only the directly contained active state is returned. If none is
      // active the result is null.
      AddStates(col, region, StateFilter.Simple | StateFilter.SingleComposite | StateFilter.Orthogonal);
      if (col.Count == 0)
        return null;
      return col[0];
    }
  }
}
