/*
 * A state that may own regions, has entry and exit activities, and carries a representation, a
 * list of attribute and value parts built during Ecoify. RegionImpl.Ecoify calls Ecoify for each
 * state, which decides whether the state gets parts of its own and then ecoifies its regions. The
 * name dictionary and Contains recurse into the owned regions.
 */
using System;

namespace Eco.UmlRt.Impl
{
	public class StateImpl : VertexImpl, IEcoState, IEcoRegionContainer
    {
        #region Instance fields

        /// <summary>
        /// Entry and exit start as OclActivity.Empty instead of null.
        /// </summary>
        private IActivity m_Entry = OclActivity.Empty;
        private IActivity m_Exit = OclActivity.Empty;
        private readonly RegionCollection m_Regions = new RegionCollection();
        private readonly StateRepresentationPartCollection m_Representation = new StateRepresentationPartCollection();

        #endregion


        #region Constructors and initializers

        public StateImpl(RegionImpl Container, string Name, IErrorLogger ErrorLogger)
			: base(Container, Name, ErrorLogger)
        {
        }
        #endregion

        #region IState Members

        public IActivity Entry
        {
            get { return m_Entry; }
            set { m_Entry = value; }
        }

        public IActivity Exit
        {
            get { return m_Exit; }
            set { m_Exit = value; }
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Parses the text through the attribute's simple type. On ArgumentException the error is
        /// reported and the part is still added with a null value, and the attribute is recorded as
        /// used on the state machine.
        /// </summary>
        private void AddRepresenationPart(StateMachineImpl stateMachine, IAttribute attribute, string value)
        {
            object objecctValue = null;
            try
            {
                objecctValue = (attribute.Type_ as ISimpleType).AsObjectFromString(value);
            }
            catch (ArgumentException)
            {
                stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sInvalidValueForStateVariable(FullStatemachineName, value, attribute.Name));
            }
            m_Representation.Add(new StateRepresentationPartImpl(attribute, objecctValue));
            stateMachine.AddUsedStateAttrbute(attribute);
        }
        #endregion
		
		#region IEcoVirtualVertex Members

		public override void Ecoify(StateMachineImpl stateMachine, IAttribute stateAttribute, IRegion variableDefiningRegion, IRegion topSimpleRegion)
        {
            base.Ecoify(stateMachine, stateAttribute, variableDefiningRegion, topSimpleRegion);
            string value = EcoTaggedValues.Representation.GetValue(TaggedValues);

			// Without a tagged representation, the full name minus the top simple region's name
			// and its dot is used; for example, SM.A.B under top simple region SM gives A.B.
			if (value == "")
				value = FullStatemachineName.Substring(topSimpleRegion.FullStatemachineName.Length + 1);
            // With one region whose attribute is absent or the same as the inherited one,
            // everything passes straight to that region. This state then gets no part of its own,
            // and nested states keep counting from the same top simple region.
            bool singlRegion = false;
            if (m_Regions.Count == 1)
            {
                singlRegion = m_Regions[0].StateAttribute == null || m_Regions[0].StateAttribute == stateAttribute;
            }
            if (singlRegion)
                (m_Regions[0] as RegionImpl).Ecoify(stateMachine, stateAttribute, variableDefiningRegion, topSimpleRegion);
            else
            {
                // Reached for simple states, orthogonal states, and a sole region naming a
                // different attribute; all of these need an inherited attribute.
                if (stateAttribute != null)
                {
                    if (variableDefiningRegion.Container is IState)
                    {
                        // The parts of the state owning the defining region come first, and this
                        // state's own part follows.
                        foreach (StateRepresentationPartImpl part in (variableDefiningRegion.Container as IState).Representation)
                        {
                            m_Representation.Add(part);
                        }
                    }
                    AddRepresenationPart(stateMachine, stateAttribute, value);
                    // Sub-regions are ecoified after the part is added, because states in a
                    // sub-region that defines its own attribute copy this state's parts. Each
                    // sub-region gets no inherited attribute and becomes its own top simple
                    // region.
                    foreach (RegionImpl region in m_Regions)
                    {
                        region.Ecoify(stateMachine, null, variableDefiningRegion, region);
                    }
                }
                else
                    stateMachine.InitializationError(true, Interfaces.InterfacesStringRes.sNoStateAttributeForRegionContainingState(FullStatemachineName));
            }
        }




		#endregion

		#region UmlRtElement Membets

        protected override string GetUmlClassName()
        {
            return "State";
        }

		#endregion

		#region IState Members

		public IStateRepresentationPartCollection Representation
		{
			get { return m_Representation; }
		}

		#endregion

		#region IEcoState Members

		public IEcoState EcoState
		{
			get { return this; }
		}

		#endregion

		#region IState Members

		public IRegionCollection Regions
		{
			get { return m_Regions; }
		}

		#endregion

		#region IEcoV1State Members

		/// <summary>
		/// Regions, and through them nested vertices, are installed before the state itself.
		/// </summary>
		public override void InitializePartialNameDictionary(PartialNameDictionary vertexNameDictionary, PartialNameDictionary regionNameDictionary)
		{
			if (m_Regions.Count > 0)
			{
				foreach (RegionImpl region in m_Regions)
				{ 
					region.InitializePartialNameDictionary(vertexNameDictionary, regionNameDictionary);
				}
			}
            vertexNameDictionary.Install(FullStatemachineName, this);
        }

        #endregion

        #region IState Members

        /// <summary>
        /// Exactly one of IsSimple, IsComposite and IsOrthogonal holds, for zero, one or more
        /// regions.
        /// </summary>
        public bool IsOrthogonal
        {
            get { return m_Regions.Count > 1; }
        }

        public bool IsSimple
        {
            get { return m_Regions.Count == 0; }
        }

        public bool IsComposite
        {
            get { return m_Regions.Count == 1; }
        }
        #endregion

        #region IEcoRegionContainer Members



        public IEcoRegionContainer EcoRegionContainer
        {
            get { return this; }
        }

        /// <summary>
        /// Reads each region's AllStates, which exists only after that region's Ecoify, and counts
        /// nested states at any depth.
        /// </summary>
        public bool Contains(IState state)
        {
            foreach (IRegion region in Regions)
            {
                if (region.AllStates.Contains(state))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A duplicate region name is reported and the region is not added.
        /// </summary>
        public void AddRegion(IRegion region, IErrorLogger errorLogger)
        {
            if (m_Regions.GetItemByName(region.Name) == null)
                m_Regions.Add(region);
            else
                errorLogger.InitializationError(true, Interfaces.InterfacesStringRes.sStateMultipleRegionsSameName(this.Name, region.Name));
        }

        #endregion

    }
}
