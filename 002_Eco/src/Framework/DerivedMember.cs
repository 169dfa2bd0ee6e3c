/*
 * Computes the values of derived members and keeps one deriver object for each object-and-member
 * pair, created on first read and reused afterward. DerivedMemberManager chooses the deriver: OCL
 * derivation when the class has a non-empty expression, otherwise a code method (auto-subscribing
 * or explicit), otherwise a type default. Each DerivedMember reads through Value, which asks the
 * AbstractDeriver base to make the value current and then returns the cached val.
 * DoDeriveAndSubscribe stores the new result and checks it against the member's type. When a
 * deriver goes out of date, it raises the manager's ValueChanged event for the owning property.
 */
using System;
using System.Reflection;
using System.Collections;

using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.Handles;
using Eco.UmlRt;
using Eco.Interfaces;
using Eco.Subscription;
using Eco.Support.Deriver;
using Eco.Services;

namespace Eco.Framework {

  /// <summary>
  /// Thrown when a member's derivation reaches itself again, and when an auto-derived code method
  /// throws, in which case the method's exception is kept as the inner exception.
  /// </summary>
  public class MemberDeriveException : InvalidOperationException {
    public MemberDeriveException(string message, Exception innerException)
      : base(message, innerException)
    { }
    public MemberDeriveException(string message)
      : base(message)
    { }
  }

  abstract class DerivedMember : AbstractDeriver {

    /// <summary>
    /// The object that owns the derived member; derivation runs on it and change events name its
    /// property.
    /// </summary>
    protected readonly IObjectInstance rootObj;
    protected readonly IStructuralFeature member;
    /// <summary>
    /// Last derived result; it keeps its value between derivations unless a subclass resets it.
    /// </summary>
    protected object val;
    readonly DerivedMemberManager manager;

    protected DerivedMemberManager Manager {
      get { return manager; }
    }
    
    /// <summary>
    /// The base handling runs first, and then the call always ends in an exception naming the owner
    /// class and member.
    /// </summary>
    protected override void HandleRecursiveDerive() {
      base.HandleRecursiveDerive();
      throw new MemberDeriveException(HandlesStringRes.RecursivelyDerivedMember(member.Owner.Name, member.Name));
    }

    /// <summary>
    /// Reports staleness outward: the manager raises ValueChanged with the root object's property
    /// for this member and empty event args.
    /// </summary>
    protected override void DoNotifyOutOfDate() {
      manager.SendEvent(rootObj.Properties[member], EventArgs.Empty);
    }
    
    /// <summary>
    /// Defaults to false and may be set only in the constructor; it decides whether ValidateValue
    /// accepts a null result.
    /// </summary>
    protected readonly bool memberAllowsNull=false; 

    protected DerivedMember(DerivedMemberManager manager, IObjectInstance obj, IStructuralFeature member) {
      rootObj = obj;
      this.member = member;
      this.manager = manager;
      // An attribute follows its AllowNull setting. An association end may be null only when it is
      // single-valued, because a multi-valued end must derive a collection. Any other feature
      // keeps false.
      if (member is IAttribute) //this will also hit IEnumValue
        memberAllowsNull = (member as IAttribute).AllowNull;
      if (member is IAssociationEnd)      
        memberAllowsNull = member.Multiplicity.IsSingle;
    }
    
    /// <summary>
    /// The value is whatever the most recent derivation stored, read after EnsureCurrent has run.
    /// </summary>
    public object Value {
      get {
        EnsureCurrent();
        return val;
      }
    }

    /// <summary> Throw an exception if val doesn't match the member's value type. Also complain if val is null and 
    /// memberAllowsNull is false. </summary> 
    protected void ValidateValue(object val) {
      // A null result is decided here and never reaches the type checks, so for a nullable member
      // null always passes.
      if (val == null) {
        if (memberAllowsNull)
          return;
        else
          throw new InvalidOperationException(InterfacesStringRes.sDeriveAndSubscribeReturnedNull(member.Owner.Name, member.Name));
      }
      Type memberType = member.Type_.ObjectType;
      // An attribute result must be an instance of the member's CLR type, so a boxed long fails
      // for an int attribute.
      if( member.FeatureType == FeatureType.Attribute ) {
        if( !memberType.IsInstanceOfType(val) )        
          throw new InvalidOperationException(
            string.Format("Deriving {0}.{1}, result is a {2}, expected {3}", 
              rootObj.UmlClass.Name, member.Name, val.GetType().Name, member.Type_.ObjectType.Name));
      }else{
        // Every feature that is not an attribute is treated as an association end here.
        IAssociationEnd end = member as IAssociationEnd;
        if (end.Multiplicity.IsSingle) {
          if( !memberType.IsInstanceOfType(val) )
            throw new InvalidOperationException(
              string.Format("Deriving {0}.{1}, result is a {2}, expected {3}", 
                rootObj.UmlClass.Name, member.Name, val.GetType().Name, member.Type_.ObjectType.Name));
        }else {
          // A multi-valued end needs an IEnumerable. Each element must be a non-null IEcoObject
          // whose UML class IsA the end's type, and the first element that fails throws. An empty
          // collection passes.
          IEnumerable elements = val as IEnumerable;
          if( elements==null )
            throw new InvalidOperationException(
              string.Format("Deriving {0}.{1}, result is a {2}, expected Collection({3})", 
                rootObj.UmlClass.Name, member.Name, val.GetType().Name, member.Type_.Name ));
          foreach( object o in elements ) {
            if( o==null )
              throw new InvalidOperationException(
                string.Format("Deriving {0}.{1}, an element in the list is null", rootObj.UmlClass.Name, member.Name ));
            IEcoObject ecoObject = o as IEcoObject;
            if( ecoObject == null )
              throw new InvalidOperationException(
                string.Format("Deriving {0}.{1}, an element in the list is a {2}, expected {3}", 
                  rootObj.UmlClass.Name, member.Name, o.GetType().Name, member.Type_.Name ));
            if( !ecoObject.AsIObject().UmlClass.IsA(member.Type_) ) 
              throw new InvalidOperationException(
                string.Format("Deriving {0}.{1}, an element in the list is a {2}, expected {3}", 
                  rootObj.UmlClass.Name, member.Name, ecoObject.AsIObject().UmlClass.Name, member.Type_.Name ));
          }
        }        
      }
    }
  }

  sealed class OclDerivedMember: DerivedMember {

    public OclDerivedMember(DerivedMemberManager manager, IObjectInstance obj, IStructuralFeature member) : base(manager, obj, member) { }

    /// <summary>
    /// Evaluates the class's derivation OCL for this member and subscribes both subscribers to what
    /// it reads. A non-null primitive result is converted to the member's type before validation. A
    /// null element leaves val and its previous value untouched and skips validation.
    /// </summary>
    protected override void DoDeriveAndSubscribe(bool subscribe) {
      IOclService os = rootObj.ServiceProvider.GetEcoService( typeof(IOclService) ) as IOclService;
      IElement elem = os.EvaluateAndSubscribe(rootObj, rootObj.UmlClass.GetDerivationOcl(member), ReevaluateSubscriber, ResubscribeSubscriber);
      if (elem != null) {
        if( elem.UmlType is IPrimitiveType && elem.AsObject != null)
          val = (elem.UmlType as IPrimitiveType).AssignConvertAsObject(elem.AsObject, member.Type_);
        else
          val = elem.AsObject;
        ValidateValue(val);
      }
    }
  }

  /// <summary>This class is used to evaluate a Handle member That's derived with a C#
  /// DeriveAndSubscribe-method </summary>
  sealed class CodeDerivedMember : DerivedMember {

    public CodeDerivedMember(DerivedMemberManager manager, IObjectInstance obj, IStructuralFeature member) : base(manager, obj, member) { }

    /// <summary>
    /// Passes the reevaluate and resubscribe subscribers to the code method as its two arguments.
    /// An auto-subscription context with no subscriber is open during the call. An exception from
    /// the method comes out wrapped in TargetInvocationException, and when no method exists val
    /// keeps its old value.
    /// </summary>
    protected override void DoDeriveAndSubscribe(bool subscribe) {
      MethodInfo m = member.DeriveAndSubscribeMethod;
      if (m != null) {
        object[] ps = new object[2]{ReevaluateSubscriber, ResubscribeSubscriber};
        using (Manager.AutoSubscriptionService.StartSubscribe(null))
          val = m.Invoke(rootObj.AsObject, ps);
        ValidateValue(val);     
      }
    }
  }

  sealed class CodeAutoDerivedMember : DerivedMember {

    public CodeAutoDerivedMember(DerivedMemberManager manager, IObjectInstance obj, IStructuralFeature member) : base(manager, obj, member) { }

    /// <summary>
    /// Clears val and then runs the method inside an auto-subscription context tied to
    /// ResubscribeSubscriber, so whatever the method reads is subscribed. A method with no
    /// parameters returns the value. Otherwise val travels through a one-element array, so the
    /// method must assign the value to its by-reference argument, which is read back from ps[0].
    /// </summary>
    protected override void DoDeriveAndSubscribe(bool subscribe) {
      MethodInfo m = member.DeriveAndSubscribeMethod;
      if (m != null) {
        val = null;
        using (IAutoSubscriptionContext ctx = Manager.AutoSubscriptionService.StartSubscribe(ResubscribeSubscriber)) {
          try {
            if (m.GetParameters().Length == 0)
              val = m.Invoke(rootObj.AsObject, null);
            else {
              object[] ps = new object[] {val};
              m.Invoke(rootObj.AsObject, ps);
              val = ps[0];
            }
          } catch (TargetInvocationException e) {
            // Unwraps the reflection wrapper so the caller sees the method's own exception, with
            // its message in the text, as inner exception.
            throw new MemberDeriveException(HandlesStringRes.FailedCodederivedMember(member.Owner.Name, member.Name, m.Name, e.InnerException.Message), e.InnerException);
          }
        }
        // Runs after the subscription context is disposed, so a type or null failure is raised
        // outside it.
        ValidateValue(val);     
      }
    }
  }

  sealed class DefaultDerivedMember : DerivedMember {

    public DefaultDerivedMember(DerivedMemberManager manager, IObjectInstance obj, IStructuralFeature member) : base(manager, obj, member) { }

    /// <summary>
    /// No derivation is defined here, so the member gets a fixed value: null for a class type,
    /// DefaultContent for a simple type, a new empty List&lt;object&gt; for a collection type, and
    /// null for anything else.
    /// </summary>
    protected override void DoDeriveAndSubscribe(bool subscribe) {
      if (member.Type_ is IClass)
        val = null;
      else
        if (member.Type_ is ISimpleType)
          val = (member.Type_ as ISimpleType).DefaultContent;
        else
          if (member.Type_ is ICollectionType)
            val = new System.Collections.Generic.List<object>();
          else
            val = null;
    }
  }
  
  public sealed class DerivedMemberManager: IDerivedMemberManager {
    #region Private fields

    readonly IAutoSubscriptionService m_AutoSubscriptionService;
    /// <summary>
    /// Two-level lookup: the outer list is indexed by the feature's IndexInAllStructuralFeatures,
    /// and each slot is null until a deriver for that feature exists. Each slot holds a dictionary
    /// keyed by owner object. No code in this class removes entries.
    /// </summary>
    readonly System.Collections.Generic.List<System.Collections.Generic.Dictionary<IFeatured, DerivedMember>> m_MemberLists = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<IFeatured, DerivedMember>>();
    #endregion

    public IAutoSubscriptionService AutoSubscriptionService {
      get { return m_AutoSubscriptionService; }
    }

    /// <returns> A DerivedMember for this property </returns>
    private DerivedMember GetEnsuredDerivedMember(IObjectInstance obj, IStructuralFeature member) {
      // The list grows with null slots up to the index, so for index 5 on an empty list six nulls
      // are added and slot 5 then gets a new dictionary.
      int pos = member.IndexInAllStructuralFeatures;
      while (pos >= m_MemberLists.Count)
        m_MemberLists.Add(null);
      System.Collections.Generic.Dictionary<IFeatured, DerivedMember> mList = m_MemberLists[pos];
      if (mList == null)
        m_MemberLists[pos] = mList = new System.Collections.Generic.Dictionary<IFeatured, DerivedMember>();
      DerivedMember result;
      if (!mList.TryGetValue(obj, out result)) {
        // Choice order: a non-empty OCL expression wins even when a code method exists; a code
        // method is auto or explicit according to IsAutoDerived; otherwise the default deriver is
        // used.
        string ocl = obj.UmlClass.GetDerivationOcl(member);
        if (ocl != null && ocl.Length > 0) {
          result = new OclDerivedMember(this, obj, member);
        } else {
          if (member.DeriveAndSubscribeMethod != null) {
            if (member.IsAutoDerived)
              result = new CodeAutoDerivedMember(this, obj, member);
            else
              result = new CodeDerivedMember(this, obj, member);
          } else {
            result = new DefaultDerivedMember(this, obj, member);
          }
        }
        mList[obj] = result;
      }
      return result;
    }
    
    /// <summary>
    /// Backing delegate for ValueChanged; add and remove are Synchronized, so they lock on this
    /// manager instance.
    /// </summary>
    private ValueChangedDelegate dd;
    
    public event ValueChangedDelegate ValueChanged {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add { dd += value; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove { dd -= value; }
    }

    /// <summary>
    /// Initiates the member manager with the given auto subscription service.
    /// </summary>
    public DerivedMemberManager(IAutoSubscriptionService autoSubscriptionService) {
      if (autoSubscriptionService == null)
        throw new ArgumentNullException("m_AutoSubscriptionService");      
      m_AutoSubscriptionService = autoSubscriptionService;
    }
 
    /// <summary>The IDerivedMemberManager implementation</summary>
    public object GetMemberValue(IProperty prop) {
      if (prop == null)
        throw new ArgumentNullException("prop");      
      // Derivation is lazy: the first read creates the deriver for this object and member, and
      // later reads reuse it.
      return GetEnsuredDerivedMember(prop.Owner as IObjectInstance, prop.StructuralFeature).Value;
    }
 
    /// <summary>The IDerivedMemberManager implementation</summary>
    public bool GetIsDerived(IProperty prop) {
      if (prop == null)
        throw new ArgumentNullException("prop");
      // Reports only whether a deriver has already been created for this property, so a derived
      // member not yet read still returns false.
      int pos = prop.StructuralFeature.IndexInAllStructuralFeatures;
      if (pos >= m_MemberLists.Count)
        return false;
      System.Collections.Generic.Dictionary<IFeatured, DerivedMember> mList = m_MemberLists[pos];
      if (mList == null)
        return false; 
      DerivedMember result;
      return mList.TryGetValue(prop.Owner, out result);      
    }
    
    internal void SendEvent(IProperty prop, EventArgs args) {
      // With no subscribers the delegate is null, and the event is skipped; the property is passed
      // as the sender.
      if (dd != null) {
        dd(prop, args);
      }
    }
  }

}
