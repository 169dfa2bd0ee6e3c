/*
 * Builds a state machine for a UML class from transport descriptions in two passes. The first pass
 * recursively creates regions and their regular, initial and final states, including regions
 * nested in states, and records which built region belongs to each transport region. Once the
 * state machine's name dictionaries are initialized, the second pass walks the same transport tree
 * and creates transitions, resolving source and target by full name. Read is the entry point and
 * uses a fresh reader for each call. It turns any exception into an initialization error on the
 * class and then returns null.
 */
using System;
using System.Collections.Generic;
using Eco.UmlRt.Impl;
using Eco.UmlRt;
using Eco.Interfaces;

namespace Eco.ReflectionReader
{
  public class StateMachineReader
  {
    #region fields 
    /// <summary>
    /// Links each transport region to the region built from it in the first pass, so that
    /// BuildRegionTransitions can attach transitions to the right region.
    /// </summary>
    private readonly Dictionary<RegionTransport, RegionImpl> m_RegionByRegionTransport = new Dictionary<RegionTransport, RegionImpl>();
    /// <summary>
    /// Set to the state machine itself in BuildStatemachine before any region or state is
    /// constructed.
    /// </summary>
    private IErrorLogger m_ErrorLogger = null;
    #endregion

    #region Constructors
    public StateMachineReader()
    {
    }
    #endregion

    #region Private Methods

    private RegionImpl BuildRegionAndStates(RegionTransport reg, IRegionContainer container, StateMachineImpl stateMachine)
    {
      RegionImpl region = new RegionImpl(container, reg.Name);
      // An empty StateAttribute means the region has no state attribute.
      if (reg.StateAttribute != "")
        region.StateAttribute = stateMachine.GetStateAttribute(reg.StateAttribute, true);
      m_RegionByRegionTransport[reg] = region;
      foreach (VertexTransport vertex in reg.Vertexes)
      {
        // Vertex kinds other than these three are skipped without error.
        switch (vertex.Kind)
        {
          case VertexKind.RegularState:
            BuildRegularState(vertex, region, stateMachine);
            break;
          case VertexKind.InitialState:
            new InitialStateImpl(region, vertex.Name, m_ErrorLogger);
            break;
          case VertexKind.FinalState:
            BuildFinalStateState(vertex, region);
            break;
        }
      }
      return region;
    }

    private StateImpl BuildRegularState(VertexTransport vtx, RegionImpl reg, StateMachineImpl stateMachine)
    {
      StateImpl state = new RegularStateImpl(reg, vtx.Name, m_ErrorLogger);
      foreach (RegionTransport region in vtx.Regions)
      {
        // Recurses with the new state as the container, so nested regions are built and recorded
        // before the state's own activities are set.
        state.AddRegion(BuildRegionAndStates(region, state, stateMachine), m_ErrorLogger);
      }
      state.Entry = new OclActivity(vtx.Entry);
      state.Exit = new OclActivity(vtx.Exit);
      state.TaggedValueImpl.SetValue(EcoTaggedValues.Representation.Tag, vtx.Representation);

      return state;
    }

    private StateMachineImpl BuildStatemachine(string name, ICollection<StateMachineTransport> stateMachineTransports, UmlClass umlClass)
    {
      StateMachineImpl stateMachine = new StateMachineImpl(name, umlClass.TypeSystem, umlClass);
      // Must be assigned before building regions, because every state constructor receives
      // m_ErrorLogger.
      m_ErrorLogger = stateMachine;
      umlClass.StateMachine = stateMachine;
      foreach (StateMachineTransport region in stateMachineTransports)
      {
        stateMachine.AddRegion(BuildRegionAndStates(region, stateMachine, stateMachine), m_ErrorLogger);
      }

      // Runs after all vertices exist and before any transition is built, because BuildTransition
      // finds vertices by full name.
      stateMachine.InitializePartialNameDictionaries();

      string properNamePrefix;
      foreach (StateMachineTransport region in stateMachineTransports)
      {
        // The top region's name becomes the prefix, e.g. region "Door" with source "Open" is
        // looked up as "Door.Open".
        properNamePrefix = region.Name + ".";
        BuildRegionTransitions(region, stateMachine, properNamePrefix);
      }

      // Called only after all regions, states and transitions are in place.
      stateMachine.Ecoify();
      return stateMachine;
    }

    private TransitionImpl BuildTransition(TransitionTransport trans, RegionImpl region, StateMachineImpl stateMachine, string namePrefix)
    {
      TransitionImpl trn;
      // Both lookups use the top region's prefix, so a transition in a nested region must carry
      // any inner path in its Source and Target.
      VertexImpl sourceState = stateMachine.GetVertexImplByFullName(namePrefix + trans.Source);
      VertexImpl targetState = stateMachine.GetVertexImplByFullName(namePrefix + trans.Target);
      if (sourceState == null)
      {
        throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, InterfacesStringRes.sSourceIsNotAVertex(namePrefix, trans.Source)), "Trans");
      }
      if (targetState == null)
      {
        throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, InterfacesStringRes.sTargetIsNotAVertex(namePrefix, trans.Target)), "Trans");
      }
      trn = new TransitionImpl(region, sourceState, targetState);
      trn.Guard = new OclExpression(trans.Guard);
      trn.Effect = new OclActivity(trans.Effect);
      // An empty Trigger means the transition has no trigger.
      if (trans.Trigger != "")
      {
        trn.Trigger = stateMachine.GetTriggerByName(trans.Trigger);
      }
      return trn;
    }

    private void BuildRegionTransitions(RegionTransport reg, StateMachineImpl stateMachine, string namePrefix)
    {
      // Throws KeyNotFoundException if the region was not recorded in the first pass.
      RegionImpl region = m_RegionByRegionTransport[reg];
      foreach (TransitionTransport trans in reg.Transitions)
      {
        BuildTransition(trans, region, stateMachine, namePrefix);
      }
      foreach (VertexTransport vertex in reg.Vertexes)
      {
        if (vertex.Kind == VertexKind.RegularState)
        {
          foreach (RegionTransport region1 in vertex.Regions)
          {
            // Nested regions receive the same prefix unchanged.
            BuildRegionTransitions(region1, stateMachine, namePrefix);
          }
        }
      }
    }

    #endregion

    #region Public API

    public static StateMachineImpl Read(string name, ICollection<StateMachineTransport> stateMachineTransports, UmlClass umlClass)
    {
      Exception error = null;
      StateMachineImpl smi = null;
      // Any exception from building is caught and reported through umlClass.InitializationError
      // with the full exception text, and the caller gets null instead of a partial state machine.
      try
      {
        smi = new StateMachineReader().BuildStatemachine(name, stateMachineTransports, umlClass);
      }
      catch (Exception e)
      {
        error = e;
        umlClass.InitializationError(false, InterfacesStringRes.sErrorBuildingStateMachineFromTransportFormat(error.ToString()));
        smi = null;
      }
      return smi;
    }

    private FinalStateImpl BuildFinalStateState(VertexTransport vtx, RegionImpl reg)
    {
      FinalStateImpl state = new FinalStateImpl(reg, vtx.Name, m_ErrorLogger);
      state.Entry = new OclActivity(vtx.Entry);
      state.TaggedValueImpl.SetValue(EcoTaggedValues.Representation.Tag, vtx.Representation);

      return state;
    }

    #endregion
  }
}
