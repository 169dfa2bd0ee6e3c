/*
 * Wraps model methods as OCL operations and registers them with a type service. OclMethodInstaller
 * walks every class of a type system and visits each method and its overloads. For each callable
 * one, depending on the filter flags and on whether it is a query, a trigger or a plain method, it
 * installs an operation that calls the method and/or a Boolean "name?" operation. Every wrapper
 * declares the owning class as formal parameter 0 and the method's own parameters after it, so in
 * Evaluate Values[0] is the receiver and Values[i] is argument i-1.
 */
using Eco.Services;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Ocl.Support;
using Eco.Interfaces;

namespace Eco.Ocl.Support
{
  public class OclMethodBase : OclOperationBase
  {
    /// <summary>
    /// The model method this operation invokes; it is set once in the constructor.
    /// </summary>
    private readonly IMethod m_Method;

    public OclMethodBase(IMethod method)
    {
      m_Method = method;
    }

    /// <summary>
    /// Perform the method and sets oclParameters.Result.
    /// </summary>
    public override void Evaluate(IOclOperationParameters oclParameters)
    {
      if (oclParameters == null)
        throw new System.ArgumentNullException("oclParameters");
      // Values[0] holds the receiver, matching slot 0 declared in Init.
      IObjectInstance objInstance = (oclParameters.Values[0].Element as IObject).ObjectInstance;
      // When the receiver's AsObject is null, nothing is invoked and no result is written.
      if (objInstance.AsObject != null)
      {
        // FormalParameters includes the receiver slot, so a method with two parameters has Length
        // 3, and this array gets 2 elements filled from Values[1] and Values[2].
        IElement[] parameters = new IElement[FormalParameters.Length - 1];

        for (int i = 1; i < FormalParameters.Length; i++)
          parameters[i - 1] = oclParameters.Values[i].Element;

        object result = null;

        // Query methods are invoked with the subscribers, so the OCL result can be re-evaluated
        // when the values the query reads change; other methods are invoked without them.
        if (m_Method.IsQuery)
          result = objInstance.InvokeQuery(m_Method, parameters, oclParameters.SubscriberBlock.ValueChangeSubscriber, oclParameters.SubscriberBlock.ResubscribeSubscriber);
        else
        {
          result = objInstance.Invoke(m_Method, parameters);
        }
        // A method with no return type is declared in Init as returning Boolean, so a completed
        // call reports true.
        if (m_Method.ReturnType == null)
          result = true;

        // The raw result is wrapped as a new constant of the declared result type.
        oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, result));
      }
    }

    /// <summary>
    /// Initialize the operation. 
    /// </summary>
    protected override void Init()
    {
      // The extra slot holds the receiver's type at index 0.
      IOclType[] parameterTypes = new IOclType[m_Method.Parameters.Count + 1];
      parameterTypes[0] = Support.GetOclTypeFor(((IFeature) m_Method).Owner);
      for (int i = 0; i < m_Method.Parameters.Count; i++)
        parameterTypes[i + 1] = Support.GetOclTypeFor(((IMethod) m_Method).Parameters[i].Type);

      IOclType retType;
      if (m_Method.ReturnType != null)
        retType = Support.GetOclTypeFor(m_Method.ReturnType);
      else
        retType = Support.BooleanType;
      // The operation is registered under the method's plain name, while the query wrappers append
      // "?".
      InternalInit(((IModelElement)m_Method).Name, parameterTypes, retType);
    }
  }

   /// <summary>
   /// Installed for callable query methods and for plain methods when non-query operations are
   /// requested; it adds nothing to OclMethodBase.
   /// </summary>
   public sealed class OclMethod : OclMethodBase
   {
     public OclMethod(IMethod method) : base(method)
     { }
   }

   /// <summary>
   /// Installed for trigger methods when non-query operations are requested; like OclMethodBase, it
   /// invokes the method directly.
   /// </summary>
   public sealed class OclTrigger: OclMethodBase
   {
     public OclTrigger(IMethod method) : base(method)
     {}
   }

   /// <summary>
   /// Class that wraps a trigger into an ocl op that subscribes to the transition counter / the event queue method of
   /// the state machine and evaluates to true if the object can trigger the object with this trigger
   /// currently.
   /// </summary>
   public sealed class OclTriggerQuery : OclOperationBase
   {
     private readonly IMethod m_Method;

     /// <summary>
     /// Initializes the OclOperation to represent the method <em>method<em>.
     /// </summary>
     public OclTriggerQuery(IMethod method)
     {
       if (method == null)
         throw new System.ArgumentNullException("method");
       m_Method = method;
     }

     public override void Evaluate(IOclOperationParameters oclParameters)
     {
       if (oclParameters == null)
         throw new System.ArgumentNullException("oclParameters");
       bool retValue = false;
       IObjectInstance objInstance=null;
       IObject obj = oclParameters.Values[0].Element as IObject;
       if (obj != null)
         objInstance = obj.ObjectInstance;
       if (objInstance != null && objInstance.StateMachine != null)
       {
         IObjectStateMachine sm = objInstance.StateMachine;
         ITrigger tr=null;
         // Picks a trigger of the method that the object's state machine also offers; the loop has
         // no break, so the last match wins, and when nothing matches the result stays false.
         foreach (ITrigger t in m_Method.Triggers)
           if (sm.GetTriggers().Contains(t))
             tr = t;
         // Subscribes to state changes so that the answer is recomputed when the object's state
         // changes, even when no trigger matched.
         if (oclParameters.SubscriberBlock.ResubscribeSubscriber != null)
           sm.SubscribeToState(oclParameters.SubscriberBlock.ResubscribeSubscriber);
         IElement[] args;
         if (tr != null)
         {
           args = new IElement[FormalParameters.Length - 1];
           for (int i = 1; i < FormalParameters.Length; i++)
             args[i - 1] = oclParameters.Values[i].Element;

           retValue = sm.CanTrigger(tr, args, oclParameters.SubscriberBlock.ValueChangeSubscriber, oclParameters.SubscriberBlock.ResubscribeSubscriber);
         }
       }

       // False is returned when the receiver is not an object, has no state machine, or offers
       // none of the method's triggers.
       Support.MakeNewBoolean(oclParameters.Result, retValue);
     }

     protected override void Init()
     {
       IOclType[] parameterTypes = new IOclType[m_Method.Parameters.Count + 1];
       parameterTypes[0] = Support.GetOclTypeFor(((IFeature)m_Method).Owner);
       for (int i = 0; i < m_Method.Parameters.Count; i++)
         parameterTypes[i + 1] = Support.GetOclTypeFor(((IMethod)m_Method).Parameters[i].Type);
       // The "?" suffix keeps this query apart from the OclTrigger operation, which uses the plain
       // method name.
       InternalInit(((IModelElement)m_Method).Name + "?", parameterTypes, Support.BooleanType);
     }
   }


   /// <summary>
   /// Class that wraps a method into an ocl operation that evaluates to true if the arguments satisfy
   /// the precondition of the method.
   /// </summary>
   public sealed class OclPreconditionQuery : OclOperationBase
   {
     private readonly IMethod m_Method;

     /// <summary>
     /// Initializes the OclOperation to represent the method <em>method<em>.
     /// </summary>
     public OclPreconditionQuery(IMethod method)
     {
       m_Method = method;
     }

     /// <summary>
     /// Evaluates the operation and sets the results in oclParameters.
     /// </summary>
     public override void Evaluate(IOclOperationParameters oclParameters)
     {
       if (oclParameters == null)
         throw new System.ArgumentNullException("oclParameters");
       IModifiableVariableList vl = Support.VariableFactory.CreateVariableList();
       // A method without a precondition counts as callable, so the query yields true and the
       // variable list stays unused.
       if (m_Method.Precondition == null)
         Support.MakeNewBoolean(oclParameters.Result, true);
       else
       {
         for (int I = 1; I < FormalParameters.Length; I++)
           vl.Add(m_Method.Parameters[I-1].Name, oclParameters.Values[I].Element);

         // The precondition body is evaluated with the receiver as context, and the subscribers
         // are attached so the result updates when the values it references change.
         IElement value = Support.OclService.EvaluateAndSubscribe(oclParameters.Values[0].Element, vl, m_Method.Precondition.Body, oclParameters.SubscriberBlock.ValueChangeSubscriber, oclParameters.SubscriberBlock.ResubscribeSubscriber);
         oclParameters.Result.SetOwnedElement(value);
       }
     }

    /// <summary>
    /// Initialize the operation. Defines the operation as having the method's parameters
    /// and the result type boolean.
    /// </summary>
    protected override void Init()
    {
        IOclType[] parameterTypes = new IOclType[m_Method.Parameters.Count + 1];
        parameterTypes[0] = Support.GetOclTypeFor(((IFeature) m_Method).Owner);
        for (int i = 0; i < m_Method.Parameters.Count; i++)
            parameterTypes[i + 1] = Support.GetOclTypeFor(((IMethod) m_Method).Parameters[i].Type);
        InternalInit(((IModelElement)m_Method).Name + "?", parameterTypes, Support.BooleanType);
    }
   }

   public abstract class OclMethodInstaller
   {
     /// <summary>
     /// Installs the wrappers for one method according to the filter flags, then recurses into its
     /// overloads.
     /// </summary>
     private static void InstallMethod(ITypeService typeService, IMethod method, OclMethodsFilter filter)
     {
       // Only callable methods get operations, but their overloads are still visited below.
       if (method.IsEcoCallable)
       {
         if (method.IsQuery)
         {
           // Query methods get both the invoking operation and the precondition query, and only
           // when IsQuery is set; NonQuery alone installs nothing for them.
           if ((filter & OclMethodsFilter.IsQuery) == OclMethodsFilter.IsQuery)
           {
             typeService.InstallOperation(new OclMethod(method));
             typeService.InstallOperation(new OclPreconditionQuery(method));
           }
         }
         else if (method.IsTrigger)
         {
           // For triggers, NonQuery installs the invoking operation and IsQuery installs the
           // "name?" check of whether the state machine can fire it now.
           if ((filter & OclMethodsFilter.NonQuery) == OclMethodsFilter.NonQuery)
             typeService.InstallOperation(new OclTrigger(method));
           if ((filter & OclMethodsFilter.IsQuery) == OclMethodsFilter.IsQuery)
             typeService.InstallOperation(new OclTriggerQuery(method));
         }
         else
         {
           // For plain methods, NonQuery installs the invoking operation and IsQuery installs the
           // "name?" precondition check.
           if ((filter & OclMethodsFilter.NonQuery) == OclMethodsFilter.NonQuery)
             typeService.InstallOperation(new OclMethod(method));
           if ((filter & OclMethodsFilter.IsQuery) == OclMethodsFilter.IsQuery)
             typeService.InstallOperation(new OclPreconditionQuery(method));
         }
       }
       // Overloads go through the same rules, whether or not this method itself is callable.
       foreach (IMethod overload in method.Overloads)
         InstallMethod(typeService, overload, filter);
     }
   
     public static void InstallMethodsForClass(ITypeService typeService, IClass umlClass, OclMethodsFilter filter)
     {
       if (umlClass == null)
         throw new System.ArgumentNullException("umlClass");
       if (typeService == null)
         throw new System.ArgumentNullException("typeService");
       // Only features that are methods are processed; all other features are skipped.
       foreach (IFeature feature in umlClass.Features)
       {
         IMethod method = feature as IMethod;
         if (method != null)
           InstallMethod(typeService, method, filter);
       }
     }
     
     public static void InstallMethods(ITypeService typeService, IEcoTypeSystem typeSystem, OclMethodsFilter filter)
     {
       if (typeSystem == null)
         throw new System.ArgumentNullException("typeSystem");
       // Each class is handled by InstallMethodsForClass, which also rejects a null typeService.
       foreach(IClass cls in typeSystem.AllClasses)
         InstallMethodsForClass(typeService, cls, filter);
     }

     public static void InstallQueryMethods(ITypeService typeService, IEcoTypeSystem typeSystem)
     {
       // Installs the operations for query methods plus the "name?" queries of triggers and plain
       // methods.
       InstallMethods(typeService, typeSystem, OclMethodsFilter.IsQuery);
     }
   
     public static void InstallNonQueryMethods(ITypeService typeService, IEcoTypeSystem typeSystem)
     {
       // Installs the invoking operations for triggers and plain methods.
       InstallMethods(typeService, typeSystem, OclMethodsFilter.NonQuery);
     }
   }
}
