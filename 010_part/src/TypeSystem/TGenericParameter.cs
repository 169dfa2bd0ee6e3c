/*
 * Models generic parameters as types whose class constraint sits in the forwarded Wrapped slot,
 * with interface constraints kept separately. Subclasses supply the owner, position, flags and raw
 * constraints, and ComputeConstraints splits those constraints into Wrapped, the interfaces array
 * and a constraint kind. Until it runs, Wrapped is null, so the constraint queries and
 * IsUnconstrained depend on calling it after the constraints are bound. Method, property and event
 * lookups search the class constraint first and then each interface until one yields results.
 * TypeForwarder forwards nearly every TypeReference member to Wrapped and returns a fixed default
 * such as false, null, an empty string or EmptyInterfaces when Wrapped is null.
 */
namespace CoreModel;

using System;
using System.Collections.Generic;
using System.Globalization;
// The model's names for what this file calls by its own.
using TypeSymbol = TypeReference;
using MemberList = MethodList;
using AccessContext = TypeFindMethodsMask;
using EventAccessorKind = EventProcKind;
using BinaryOperator = OperatorKind;
using UnaryOperator = OperatorKind;
using NestedAccessLevel = AccessLevel;
using TypeModifier = ModifiedType;
using PropertySymbol = IProperty;
using EventSymbol = IEvent;
using MemberSymbol = MemberEntry;
using TypeNameFormatter = Helpers;

public abstract partial class GenericParameterSymbol : TypeForwarder
{
    /// <summary>
    /// Starts as the shared empty array, and ComputeConstraints replaces it with only the interface
    /// constraints.
    /// </summary>
    private TypeReference[] interfaces = TypeReference.EmptyInterfaces;

    public abstract TypeReference OwnerType { get; }
    public abstract MethodSymbol OwnerMethod { get; }
    /// <summary>
    /// The zero-based position used in FullName and returned by GenParameterNo.
    /// </summary>
    public abstract int ParameterNo { get; }
    public abstract bool EmptyPublicCtors { get; }
    public abstract bool IsReference { get; }
    /// <summary>
    /// ComputeConstraints reads GetConstraint for indices 0 to ConstraintCount - 1 and skips any
    /// that return null.
    /// </summary>
    public abstract int ConstraintCount { get; }

    public abstract GenericVariance Variance { get; }

    public abstract TypeReference GetConstraint(int index);

    public override TypeKind Kind
    {
        get { return TypeKind.GenericParameter; }
    }
    
    /// <summary>
    /// True only when no reference, value-type or constructor flag is set, no constraints are
    /// declared, and Wrapped is still the FObjectTypeDef placeholder set by ComputeConstraints.
    /// </summary>
    public bool IsUnconstrained()
    {
        return !IsReference && !IsValueTypeMarker && !EmptyPublicCtors && ConstraintCount == 0 && (object)Wrapped == (object)ModuleContext.FObjectTypeDef;
    }
    
    /// <summary>
    /// Set by ComputeConstraints: 0 for no usable class constraint, 1 when the class constraint is
    /// a reference type, and 2 when it is a value type, FValueTypeDef or an enum.
    /// </summary>
    private int constraintKind;
    /// <summary>
    /// Created on first use and then reused, so each GetConstructors call adds the same instance.
    /// </summary>
    private ConstructorRef defaultConstructor;

    /// <summary>
    /// Passes a null target, so Wrapped stays null until ComputeConstraints sets it.
    /// </summary>
    protected GenericParameterSymbol(object owner, OverloadResolver resolver)
        : base(owner, resolver, null)
    {
    }

    public override GenericVariance GenParameterVariance
    {
        get { return Variance; }
    }

    /// <summary>
    /// True when the reference flag is declared or when ComputeConstraints found a class constraint
    /// that is a reference type.
    /// </summary>
    public override bool HasIsReferenceConstraint
    {
        get { return IsReference || constraintKind == 1; }
    }
    /// <summary>
    /// True when Wrapped is the FValueTypeDef instance or when the class constraint is a value type
    /// or an enum.
    /// </summary>
    public override bool HasIsValueTypeConstraint
    {
        get { return IsValueTypeMarker || constraintKind == 2; }
    }

    /// <summary>
    /// SubType returns Wrapped, so this is a reference comparison against the class constraint that
    /// ComputeConstraints stored.
    /// </summary>
    public bool IsValueTypeMarker
    {
        get { return (object)SubType == (object)ModuleContext.FValueTypeDef; } 
    }
    
    public override TypeReference GenOwnerType
    {
        get { return OwnerType; }
    }

    public override MethodSymbol GenOwnerMethod
    {
        get { return OwnerMethod; }
    }

    public override int GenParameterNo
    {
        get { return ParameterNo; }
    }
    
    /// <summary>
    /// Ignores the context and answers only from the EmptyPublicCtors flag.
    /// </summary>
    public override bool HasConstructor(TypeFindMethodsMask context)
    {
        return EmptyPublicCtors;
    }

    /// <summary>
    /// Goes through the general assignability test rather than forwarding to Wrapped as the base
    /// class would.
    /// </summary>
    public override bool IsCompatibleWith(TypeReference type, IList<TypeReference> visited)
    {
        return TypeReference.IsAssignable(this, type, visited);
    }

    /// <summary>
    /// When the flag is set, it adds one parameterless ConstructorRef with no flags; otherwise it
    /// adds nothing.
    /// </summary>
    public override void GetConstructors(TypeFindMethodsMask context, MethodList result)
    {
        if (!EmptyPublicCtors)
            return;

        if (defaultConstructor == null)
            defaultConstructor = new ConstructorRef(0, this, ModuleContext, ConstructorFlags.None);

        result.Add(defaultConstructor);
    }

    /// <summary>
    /// A type's parameter prints as "!" plus its number plus the owner in parentheses, for example
    /// "!0(Owner)"; a method's parameter 2 prints as "!!2". Numbers use invariant formatting.
    /// </summary>
    public override String FullName
    {
        get {
            if (OwnerMethod == null)
            	return "!" + ParameterNo.ToString(NumberFormatInfo.InvariantInfo) + "(" + Helpers.GetDisplayTypeName(OwnerType) + ")";

            return "!!" + ParameterNo.ToString(NumberFormatInfo.InvariantInfo);
        }
    }

    /// <summary>
    /// If several non-interface constraints are present, the last one wins. For example,
    /// constraints [IComparable, SomeClass] give interfaces [IComparable], Wrapped = SomeClass and
    /// constraintKind = 1, unless SomeClass is a value type or an enum.
    /// </summary>
    public void ComputeConstraints()
    {
        List<TypeReference> constraints = new List<TypeReference>(ConstraintCount);
        Wrapped = null; // from the constraints as they are now: a link read before it was bound (IComparable<T>) stays no class constraint

        for (int i = 0; i < ConstraintCount; i++)
        {
            TypeReference constraint = GetConstraint(i);

            if (constraint != null)
            {
                if (constraint.IsInterface)
                    constraints.Add(constraint);
                else Wrapped = constraint;
            }
        }

        interfaces = constraints.ToArray();

        // FObjectTypeDef marks "no class constraint". IsUnconstrained and the test below compare
        // against it by reference.
        if (Wrapped == null)
            Wrapped = ModuleContext.FObjectTypeDef;

        // A class constraint that is itself a generic parameter leaves constraintKind at 0, so
        // that parameter's flags are not carried over here.
        if ((object)Wrapped != (object)ModuleContext.FObjectTypeDef && Wrapped.Kind != TypeKind.GenericParameter)
        {
            if (Wrapped.IsValueType || (object)Wrapped == (object)ModuleContext.FValueTypeDef || Wrapped.IsEnum)
                constraintKind = 2;
            else constraintKind = 1;
        }
        else constraintKind = 0;
    }

    public override TypeReference[] Interfaces { get { return interfaces; } }

    /// <summary>
    /// The class constraint is searched first; each interface is tried in order only while result
    /// is still empty, so the first source that finds anything ends the search.
    /// </summary>
    public override void GetEventProcs(TypeFindMethodsMask context, String name, EventProcKind kind, MethodList result)
    {
        if (SubType != null)
            SubType.GetEventProcs(context, name, kind, result);

        foreach (TypeReference item in interfaces)
        {
            if (result.Count != 0)
                return;

            if (item != null)
                item.GetEventProcs(context, name, kind, result);
        }
    }

    /// <summary>
    /// Same search order as the event lookup: Wrapped first, then the interfaces until the first
    /// one that adds entries.
    /// </summary>
    public override void GetMethods(TypeFindMethodsMask context, String name, MethodList result)
    {
        if (SubType != null)
            SubType.GetMethods(context, name, result);

        foreach (TypeReference item in interfaces)
        {
            if (result.Count != 0)
                return;

            if (item != null)
                item.GetMethods(context, name, result);
        }
    }

    /// <summary>
    /// The includeIndexed flag is passed through unchanged to each source searched.
    /// </summary>
    public override void GetProperties(TypeFindMethodsMask context, String name, Boolean includeIndexed, MethodList result)
    {
        if (SubType != null)
            SubType.GetProperties(context, name, includeIndexed, result);

        foreach (TypeReference item in interfaces)
        {
            if (result.Count != 0)
                return;

            if (item != null)
                item.GetProperties(context, name, includeIndexed, result);
        }
    }

    public override bool IsValueType { get { return true; } }
}

/// <summary>
/// Base for types that stand in for another type; it forwards lookups and properties to wrapped.
/// </summary>
public abstract class TypeForwarder : TypeReference
{
    private TypeReference wrapped;

    public TypeReference Wrapped
    {
        get { return wrapped; }
        set { wrapped = value; }
    }

    /// <summary>
    /// The target may be null; each forwarded member below then returns its own fixed default.
    /// </summary>
    protected internal TypeForwarder(object owner, OverloadResolver resolver, TypeReference target)
        : base(owner, resolver)
    {
        wrapped = target;
    }

    /// <summary>
    /// When wrapped is null, the caller's array is left unchanged.
    /// </summary>
    public override void GetMembers(ref MemberEntry[] members)
    {
        if (wrapped == null)
            return;

        wrapped.GetMembers(ref members);
    }

    public override IProperty GetPropertyForMethod(MethodSymbol method)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetPropertyForMethod(method);
    }

    public override IEvent GetEventForMethod(MethodSymbol method)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetEventForMethod(method);
    }

    public override void GetAbstractMethods(MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetAbstractMethods(result);
    }

    /// <summary>
    /// With nothing wrapped, it reports AccessLevel.None and, below, a null NestedIn and null
    /// nested classes.
    /// </summary>
    public override AccessLevel NestedAccess
    {
        get { return wrapped == null ? AccessLevel.None : wrapped.NestedAccess; }
    }

    public override TypeReference NestedIn
    {
        get { return wrapped == null ? null : wrapped.NestedIn; }
    }

    public override TypeReference[] GetNestedClasses()
    {
        return wrapped == null ? null : wrapped.GetNestedClasses();
    }

    public override int Rank
    {
        get
        {
            if (wrapped != null)
                return wrapped.Rank;

            return 0;
        }
    }

    public override ModifiedType GetModifierAt(int index)
    {
        if (wrapped != null)
            return wrapped.GetModifierAt(index);

        return null;
    }

    /// <summary>
    /// Unlike most members, this is not forwarded; it uses the base behaviour on the forwarder
    /// itself, as GetAsSimpleArray does below.
    /// </summary>
    public override TypeReference GetAsByRef()
    {
        return base.GetAsByRef();
    }

    /// <summary>
    /// SubType returns wrapped, so this null check guards the forwarded call.
    /// </summary>
    public override TypeReference[] GetGenericNestedClass(TypeFindMethodsMask context, String name)
    {
        if (SubType == null)
            return null;

        return wrapped.GetGenericNestedClass(context, name);
    }

    public override bool HasGenericMethod(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasGenericMethod(context, name);
    }

    public override bool HasStaticGenericMethod(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasStaticGenericMethod(context, name);
    }

    public override TypeReference GetAsSimpleArray()
    {
        return base.GetAsSimpleArray();
    }

    public override void GetBinOperators(OperatorKind op, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetBinOperators(op, result);
    }

    public override ConstantSymbol GetConst(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetConst(context, name);
    }

    public override void GetConstructors(TypeFindMethodsMask context, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetConstructors(context, result);
    }

    public override void GetEventProcs(TypeFindMethodsMask context, String name, EventProcKind kind, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetEventProcs(context, name, kind, result);
    }

    public override void GetStaticEventProcs(TypeFindMethodsMask context, String name, EventProcKind kind, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetStaticEventProcs(context, name, kind, result);
    }

    /// <summary>
    /// Yields an empty string with no target; GenericParameterSymbol overrides it with its own
    /// "!"/"!!" form.
    /// </summary>
    public override String FullName
    {
        get { return wrapped == null ? "" : wrapped.FullName; }
    }

    /// <summary>
    /// Falls back to the shared empty array rather than null, so callers can enumerate it without a
    /// check.
    /// </summary>
    public override TypeReference[] Interfaces
    {
        get { return wrapped == null ? TypeReference.EmptyInterfaces : wrapped.Interfaces; }
    }

    public override void GetMethods(TypeFindMethodsMask context, String name, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetMethods(context, name, result);
    }

    public override String Module
    {
        get { return wrapped == null ? "" : wrapped.Module; }
    }

    public override TypeReference ParentType
    {
        get { return wrapped == null ? null : wrapped.ParentType; }
    }

    public override void GetProperties(TypeFindMethodsMask context, String name, Boolean includeIndexed, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetProperties(context, name, includeIndexed, result);
    }

    public override IProperty GetPropInfo(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetPropInfo(context, name);
    }

    public override IProperty GetStaticPropInfo(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetStaticPropInfo(context, name);
    }

    public override void GetStaticMethods(TypeFindMethodsMask context, String name, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetStaticMethods(context, name, result);
    }

    public override void GetStaticProperties(TypeFindMethodsMask context, String name, Boolean includeIndexed, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetStaticProperties(context, name, includeIndexed, result);
    }

    public override FieldSymbol GetPropertyField(TypeFindMethodsMask context, String name, Boolean isWrite)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetPropertyField(context, name, isWrite);
    }

    public override FieldSymbol GetStaticPropertyField(TypeFindMethodsMask context, String name, Boolean isWrite)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetStaticPropertyField(context, name, isWrite);
    }

    public override FieldSymbol GetStaticVar(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetStaticVar(context, name);
    }

    /// <summary>
    /// Exposes the target to code that searches through SubType, such as the GenericParameterSymbol
    /// lookups.
    /// </summary>
    public override TypeReference SubType
    {
        get { return wrapped; }
    }

    /// <summary>
    /// Reads and writes the same field as Wrapped.
    /// </summary>
    public TypeReference WrappedAlias
    {
    	get { return wrapped; } 
    	set { wrapped = value; }
    }

    public override void GetUnOperators(OperatorKind op, MethodList result)
    {
        if (wrapped == null)
            return;

        wrapped.GetUnOperators(op, result);
    }

    public override FieldSymbol GetVar(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return null;

        return wrapped.GetVar(context, name);
    }

    public override Boolean HasConst(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasConst(context, name);
    }

    public override bool HasConstructor(TypeFindMethodsMask context)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasConstructor(context);
    }

    public override bool HasEvent(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasEvent(context, name);
    }

    public override bool HasStaticEvent(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasStaticEvent(context, name);
    }

    public override bool HasMethod(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasMethod(context, name);
    }

    public override bool HasProperty(TypeFindMethodsMask context, String name, ref bool isIndexed)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasProperty(context, name, ref isIndexed);
    }

    public override bool HasStaticMethod(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasStaticMethod(context, name);
    }

    public override bool HasStaticProperty(TypeFindMethodsMask context, String name, ref bool isIndexed)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasStaticProperty(context, name, ref isIndexed);
    }

    public override bool HasStaticVar(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasStaticVar(context, name);
    }

    public override bool HasVar(TypeFindMethodsMask context, String name)
    {
        if (wrapped == null)
            return false;

        return wrapped.HasVar(context, name);
    }

    public override bool IsClassDefinition
    {
        get { return wrapped == null ? false : wrapped.IsClassDefinition; }
    }

    public override bool IsArray
    {
        get { return wrapped == null ? false : wrapped.IsArray; }
    }

    /// <summary>
    /// Answers false with no target; GenericParameterSymbol overrides this to use
    /// TypeReference.IsAssignable.
    /// </summary>
    public override bool IsCompatibleWith(TypeReference type, IList<TypeReference> visited)
    {
        if (wrapped == null)
            return false;

        return wrapped.IsCompatibleWith(type, visited);
    }

    public override bool IsDelegate
    {
        get { return wrapped == null ? false : wrapped.IsDelegate; }
    }

    public override bool IsExternal
    {
        get { return wrapped == null ? false : wrapped.IsExternal; }
    }

    public override bool IsInterface
    {
        get { return wrapped == null ? false : wrapped.IsInterface; }
    }

    public override bool IsPublic
    {
        get { return wrapped == null ? false : wrapped.IsPublic; }
    }

    public override bool IsSealed
    {
        get { return wrapped == null ? false : wrapped.IsSealed; }
    }

    public override bool IsValueType
    {
        get { return wrapped == null ? false : wrapped.IsValueType; }
    }

    /// <summary>
    /// Returns null when nothing is wrapped; otherwise the target's default property name.
    /// </summary>
    public override string GetDefaultPropertyName()
    {
    	if (wrapped == null)
    		return null;

    	return wrapped.GetDefaultPropertyName();
    }

    public override TypeReference CoClass
    {
    	get { return wrapped == null ? null : wrapped.CoClass; } 
    }
}
