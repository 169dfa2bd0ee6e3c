/*
 * Implements predefined OCL operations that the evaluator finds by name. Each class registers its
 * name, parameter types and result type in Init. Two of them can reject a call in SemanticCheck
 * before it is evaluated, and each one computes its value in Evaluate from the parameter block.
 * The two list operations change the list in place and hand that same list back. Three operations
 * read an object's state machine, returning a boolean or a new list of names, and attach the
 * caller's value-change subscriber to that machine. One returns the single instance of a class
 * marked as singleton, or creates and saves it.
 */
using System;
using System.Collections.Generic;

using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Services;
using Eco.UmlRt;



namespace Eco.FrameworkImpl.Ocl
{
	/// <summary>
	/// removeAt takes a zero-based index, and the result is the source list itself, not a new list.
	/// </summary>
	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpListRemoveAt")]
	public class Ocl_ListRemoveAt : OclOperationBase
		{
		
		// **********************************************************

		protected override void Init()
			{

            // Init signature
			string LName = "removeAt";
			// Slot 0 is the source list and slot 1 the index; Evaluate reads __Params.Values in
			// this same order.
			IOclType[] Parameters = { Support.ListType, Support.IntegerType };
			this.InternalInit(LName, Parameters, OclResultTypeDeduceMethod.TypeOfSource);
			// Flags the operation as one that changes its source argument, because Evaluate
			// removes from the collection it was given.
			this.ModifiesSource = true;
			}

		// **********************************************************

		public override void Evaluate(IOclOperationParameters __Params)
			{

            // get parameters
			IElementCollection List = Support.GetAsList(__Params.Values[0]);
			// Input out of range is ignored and raises nothing. With three elements, index 3 or -1
			// leaves the list as it was, while index 2 removes the last element; a null list is
			// passed through unchanged.
			int Index = Support.GetAsInteger(__Params.Values[1]);

            // do operation
			if (List != null && Index >= 0 && Index < List.Count)
			    List.RemoveAt(Index);

            // set result
            __Params.Result.SetReferenceElement(List);

			}

		}


	/// <summary>
	/// clear() empties the list in place and hands it back by reference; a null list is passed
	/// through, so the result is then a null reference.
	/// </summary>
	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpListClear")]
	public class Ocl_ListClear : OclOperationBase
		{

		// **********************************************************

		protected override void Init()
			{

            // Init signature
			string LName = "clear";
			IOclType[] Parameters = { Support.ListType };
			this.InternalInit(LName, Parameters, OclResultTypeDeduceMethod.TypeOfSource);
			// Marks the operation as changing its source, which matches the Clear call in
			// Evaluate.
			this.ModifiesSource = true;
			}

		// **********************************************************


		public override void Evaluate(IOclOperationParameters __Params)
			{

            // get parameters
			IElementCollection List = Support.GetAsList(__Params.Values[0]);


            // do operation
			if (List != null)
			    List.Clear();

            // set result
			__Params.Result.SetReferenceElement(List);

            }



		} // Ocl_ListClear

    /// <summary>
    /// oclIsInState(state) first checks against the model that the named state exists in the
    /// class's state machine. At evaluation it then asks the object's own state machine whether the
    /// object is currently in that state.
    /// </summary>
    [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpoclIsInState")]
    public class Ocl_oclIsInState: OclOperationBase 
		{
        
        //method boolean oclIsInState (state : OclState)
        // **********************************************************

		protected override void Init()
		{
            // Init signature
			string LName = "oclIsInState";
            // The state argument is typed as an enum literal; both SemanticCheck and Evaluate use
            // its Name as the state name.
            IOclType[] Parameters = { Support.ObjectType, Support.EnumLiteralType };
            this.InternalInit(LName, Parameters, Support.BooleanType);
    }

		public override void SemanticCheck(IOclOperationParameters __Params)
		{
            // Uses the static UML type of the source expression, so this check runs against the
            // model and not against any object.
            IClass LClass = __Params.Values[0].OclType.UMLType as IClass;
            IOclNamedEnumLiteral LState = __Params.Values[1] as IOclNamedEnumLiteral;
            // test the stateparameter
            IVertex LVertex;
            // A class without a state machine cannot be asked about states, so the expression is
            // rejected with an error.
            IStateMachine LStateMachine = (LClass).StateMachine;
            if (LStateMachine == null)
            {
                throw new EBoldOCLError(String.Format("{0}:Class {1} has no statemachine", -1, LClass.Name));            
            }
            // Lookup is by partial name, and the vertex found must be a state; a vertex of any
            // other kind is reported as unknown, just like a missing one.
            LVertex = LStateMachine.GetVertexByPartialName(LState.Name);
            
            if ((LVertex == null) || !(LVertex is IState))
            {
                throw new EBoldOCLError(string.Format("{0}:Unknown state: {1}", -1, LState.Name));
            }
        }

    	public override void Evaluate(IOclOperationParameters __Params)
    	{
    		// A null source, or one that is not an object, makes the result false rather than
    		// raising an error.
    		IObject LObject = __Params.Values[0].Element as IObject;
			bool retVal=false;
            IOclNamedEnumLiteral e = __Params.Values[1] as IOclNamedEnumLiteral;

			if ((LObject != null)&&(e != null))
			{
				IState state;
            	IObjectStateMachine LObjectStateMachine = LObject.ObjectInstance.StateMachine;
				if (LObjectStateMachine != null)
				{
					// At run time the state is resolved again by name through the object's own
					// machine, and a name that does not resolve yields false.
					state = LObjectStateMachine.StateByName(e.Name);
					if (state != null)
					{
						retVal = LObjectStateMachine.IsInState(state);
					}
					// Subscription happens whenever the object has a state machine, even if the
					// name did not resolve. This ties the subscriber to state changes of this
					// object.
					if (__Params.SubscriberBlock.ValueChangeSubscriber != null)
					{
						LObjectStateMachine.SubscribeToState(__Params.SubscriberBlock.ValueChangeSubscriber);
					}
				}
			}
			Support.MakeNewBoolean(__Params.Result, retVal);
		}

	}


	/// <summary>
	/// oclGetStates() lists the names of the object's states as a new string list. The list is
	/// empty when the object is null or has no state machine.
	/// </summary>
	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpoclGetStates")]
	public class Ocl_oclGetStates: OclOperationBase 
	{
        
        //method StringList oclGetStates ()
        // **********************************************************

		protected override void Init()
		{
            // Init signature
			string LName = "oclGetStates";
            IOclType[] Parameters = { Support.ObjectType };
            this.InternalInit(LName, Parameters, Support.StringListType);
		}
        
        // No semantic control is needed

        // **********************************************************

		public override void Evaluate(IOclOperationParameters __Params)
		{
    		IObject LObject = __Params.Values[0].Element as IObject;
    		
    		// The list is created before any checks, so the same list is returned on every path,
    		// and SetOwnedElement at the end hands it to the result.
    		IElementCollection stringlist = Support.CreateNewVariable(Support.StringListType) as IElementCollection;
    		
			if (LObject != null)
			{
			    IObjectStateMachine objectStateMachine = LObject.ObjectInstance.StateMachine;
				if (objectStateMachine != null)
				{
					// Only states that match the filter flags are listed, in the order that
					// GetStates yields them.
					foreach (IState state in objectStateMachine.GetStates(StateFilter.Simple | StateFilter.Simple | StateFilter.SingleComposite))
					{
						stringlist.Add(Support.CreateNewConstant(Support.StringType, state.Name));
					}
					if (__Params.SubscriberBlock.ValueChangeSubscriber != null)
					{
						// As in oclIsInState, the subscriber is attached to the object's state
						// machine so that it follows state changes.
						objectStateMachine.SubscribeToState(__Params.SubscriberBlock.ValueChangeSubscriber);
					}
				}
			}
					
            // return value			
            __Params.Result.SetOwnedElement(stringlist);
		}
	}
		
	/// <summary>
	/// oclSingleton is called on a type and yields that class's one instance; SemanticCheck limits
	/// it to classes that the model marks as singletons.
	/// </summary>
	public class Ocl_oclSingleton : OclOperationBase, IOclOperation
	{
	    // SIGNATURE:
        protected override void Init()
        {
            string name = "oclSingleton";
            IOclType[] parameters = { Support.TypeType }; // Type
            // The result type is the object type of the type passed as source.
            this.InternalInit(name, parameters, OclResultTypeDeduceMethod.ObjectFromSourceType);
        }

        // SEMANTIC CONTROL: class must be singleton
        public override void SemanticCheck(IOclOperationParameters oclParameters)
        {
            // The base checks run first, then the singleton rules.
            base.SemanticCheck(oclParameters);

            // ClassifierValue must be a class, and the error otherwise names the element, or says
            // null when it is not a model element. The tag check that follows reads
            // Eco.IsSingleton with a default of false and compares it in lower case, so True or
            // TRUE pass and any other value fails.
            IClass clazz = oclParameters.Values[0].ClassifierValue as IClass;
            if (clazz == null)
            {
                IModelElement element = oclParameters.Values[0].ClassifierValue as IModelElement;
                throw new EBoldOCLError(String.Format("{0}: Singleton-operation only applicable to classes, tried {1}", -1, element != null ? element.Name : "null"));
            }

            // check property "isSingleton"
            if (clazz.TaggedValues.ValueForTag("Eco.IsSingleton", "false").ToLower() != "true")
                throw new EBoldOCLError(String.Format("{0}: Class {1} is not marked as a singleton in the model", -1, clazz.Name));
        }

        // EVALUATION: returns the only existing instance or if none exists creates and returns a new one.
        public override void Evaluate(IOclOperationParameters oclParameters)
        {
            IExtentService extentService = Support.ExtentService;

            IClass clazz = oclParameters.Values[0].ClassifierValue as IClass;
            // The extent count picks the case. One instance is returned as it is, and none leads
            // to creating one. With two or more, obj stays null, so the result is a null
            // reference.
            IObjectList extent = extentService.AllInstances(clazz);
            IObject obj = null;
            
            if (extent.Count == 1)
                obj = extent[0]; // use excisting object

            if (extent.Count == 0)
            {
                // No object exists - create new and save

                IObjectFactoryService objectFactory = EcoServiceHelper.GetObjectFactoryService(Support.ServiceProvider);
                IVariableFactoryService varFactory = EcoServiceHelper.GetVariableFactoryService(Support.ServiceProvider);

                // The new object is saved at once, through an untyped list holding just this
                // object, so the database update covers only it.
                obj = objectFactory.CreateNewObject(clazz);

                IObjectList updateList = varFactory.CreateUntypedObjectList(false);
                updateList.Add(obj);

                // Update the database
                IPersistenceService persistenceService = EcoServiceHelper.GetPersistenceService(Support.ServiceProvider);
                persistenceService.UpdateDatabaseWithList(updateList);
            }

            // RESULT
            oclParameters.Result.SetReferenceElement(obj);
        }
	}


	/// <summary>
	/// oclGetTriggers() collects the names of the method triggers reported by the object's state
	/// machine into a new string list. The list is empty when the object or its machine is null,
	/// and the caller's subscriber is attached as in oclGetStates.
	/// </summary>
	[EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpoclGetTriggers")]
	public class Ocl_oclGetTriggers: OclOperationBase 
	{
        
        //method StringList oclGetTriggers ()
        // **********************************************************

		protected override void Init()
		{
            // Init signature
			string LName = "oclGetTriggers";
            IOclType[] Parameters = { Support.ObjectType };
            this.InternalInit(LName, Parameters, Support.StringListType);
		}
        
        // No semantic control is needed

        // **********************************************************

		public override void Evaluate(IOclOperationParameters __Params)
		{
    		IObject LObject = __Params.Values[0].Element as IObject;
    		
    		IElementCollection stringlist = Support.CreateNewVariable(Support.StringListType) as IElementCollection;
    		
			if (LObject != null)
			{
			    IObjectStateMachine objectStateMachine = LObject.ObjectInstance.StateMachine;
				if (objectStateMachine != null)
				{
					foreach (IMethodTrigger trig in objectStateMachine.GetTriggers())
					{
						stringlist.Add(Support.CreateNewConstant(Support.StringType, trig.Name));
					}
					if (__Params.SubscriberBlock.ValueChangeSubscriber != null)
					{
						objectStateMachine.SubscribeToState(__Params.SubscriberBlock.ValueChangeSubscriber);
					}
				}
			}
					
            // return value			
            __Params.Result.SetOwnedElement(stringlist);
		}
	}

}
