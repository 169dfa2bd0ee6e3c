/*
 * Presents a debug symbol field as a property that the debugger UI can show, expand and assign.
 * The constructor reads the field's kind and info and, for dynamic properties with a Binder,
 * resolves the type at once. GetMyType resolves the type lazily: it picks the declared type and
 * applies generic arguments from the owner and from the runtime object, then caches the result in
 * ResolvedField. IsArray, IsValueType, IsEnum and related flags derive from Kind or, once an
 * override type is set, from OverrideKind. GetPropertyInfo fills only the requested parts of
 * DEBUG_PROPERTY_INFO, and the ParsedExpression context does the reading, formatting and
 * assignment of values.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;

internal abstract class FieldPropertyBase : PropertyBase
{
    protected ParsedExpression Context;
    protected IDebugField DebugField;
    /// <summary>
    /// Once non-null, GetMyType returns it unchanged, so setting OverrideType after the first
    /// resolution does not change the resolved type.
    /// </summary>
    protected IDebugField ResolvedField;
    protected IDebugField OverrideField;
    internal HACK_FIELD_INFO FieldInfoData;
    internal HACK_FIELD_INFO OverrideInfo;
    internal enum_FIELD_KIND Kind;
    internal enum_FIELD_KIND OverrideKind;
    protected PropertyBase Owner;
    internal string CustomName;
    /// <summary>
    /// Computed by Context.GetFieldSystemType at most once per instance, guarded by TypeResolved;
    /// it may stay null, and GetPropertyInfo then uses the debug type instead.
    /// </summary>
    protected System.Type m_typeStored;
    protected bool TypeResolved;
    protected bool ShowInherited;
    protected bool ShowStatic;
    protected IDebugObject ParentObject;
    protected internal IDebugField[] GenericFields;
    protected internal IDebugField[] ResolvedGenericFields;
    /// <summary>
    /// Caches IsValueType: 0 means not computed yet, 1 means true and 2 means false.
    /// </summary>
    private int m_iIsValueType;

    public FieldPropertyBase(ParsedExpression peParent, IDebugField pField, PropertyBase pOwner, IDebugField[] prgGenInfo)
    {
        GenericFields = prgGenInfo;
        // Without explicit generic info the owner's is used; for a FieldPropertyBase owner this
        // runs the owner's GetMyType first.
        if (GenericFields == null && pOwner != null)
        {
            GenericFields = pOwner.GetMyGenInfo();
        }
        Owner = pOwner;
        Context = peParent;
        DebugField = pField;
        uint dw;
        // pField must be non-null and must also implement IHACKDebugField for the cast below.
        pField.GetKind(out dw);
        Kind = (enum_FIELD_KIND)dw;
        HACK_FIELD_INFO info;
        ((IHACKDebugField)pField).GetInfo(enum_FIELD_INFO_FIELDS.FIF_ALL, out info);
        FieldInfoData = info;
        // For a property symbol with a Binder, the dynamic type is resolved now into
        // ResolvedField, so GetMyType returns it from the cache. The class bit is added, and the
        // reported type name becomes the resolved type's full name.
        if ((Kind & enum_FIELD_KIND.FIELD_TYPE_PROP) != 0 && Context.Binder != null)
        {
            Context.Binder.ResolveDynamicType(DebugField as IDebugDynamicField, out ResolvedField);
            Kind |= enum_FIELD_KIND.FIELD_TYPE_CLASS;
            ((IHACKDebugField)ResolvedField).GetInfo(enum_FIELD_INFO_FIELDS.FIF_FULLNAME, out info);
            FieldInfoData.bstrType = info.bstrFullName;
        }
    }

    public override ValueKind Type
    {
        get
        {
            // The tests run in this order and the first match wins; for example, a Kind with both
            // FIELD_TYPE_POINTER and FIELD_SYM_MEMBER reports ARRAY.
            if ((Kind & (enum_FIELD_KIND.FIELD_TYPE_POINTER | enum_FIELD_KIND.FIELD_SYM_PROP_SETTER)) != 0)
            {
                return ValueKind.ARRAY;
            }
            else if ((Kind & (enum_FIELD_KIND.FIELD_SYM_PROP_GETTER | enum_FIELD_KIND.FIELD_TYPE_INNERCLASS)) != 0)
            {
                return ValueKind.TYPE;
            }
            else if ((Kind & (enum_FIELD_KIND.FIELD_SYM_MEMBER | enum_FIELD_KIND.FIELD_SYM_LOCAL | enum_FIELD_KIND.FIELD_SYM_PARAM | enum_FIELD_KIND.FIELD_SYM_THIS)) != 0)
            {
                return ValueKind.STRUCT;
            }
            else
            {
                return ValueKind.BASIC;
            }
        }
    }

    public override IDebugField GetField()
    {
        return DebugField;
    }

    public override IDebugField[] GetMyGenInfo()
    {
        // Makes sure everything is resolved
        GetMyType();
        // Stays null when GetMyType could not resolve a runtime object, so owners that depend on
        // it then pass no generic info to their children.
        return ResolvedGenericFields;
    }

    public override IDebugField GetMyType()
    {
        // An override type is cached like any other result, so later changes to OverrideType do
        // not reach this method.
        if (ResolvedField != null)
            return ResolvedField;
        else if (OverrideField != null)
        {
            ResolvedField = OverrideField;
            return OverrideField;
        }

        IDebugField pRuntime;
        IDebugField field = DebugField;
        // A plain symbol resolves to its declared type. A symbol that is itself a type is cached
        // as-is at once, so a later failure still leaves that cached value.
        if ((Kind & enum_FIELD_KIND.FIELD_KIND_TYPE) == 0)
            DebugField.GetType(out field);
        else
            ResolvedField = field;

        IDebugObject pObject;
        try
        {
            // Any exception while reading the object ends resolution with null.
            pObject = Context.GetObject(this);
        }
        catch
        {
            return null;
        }

        if (GenericFields != null)
        {
            field = Context.SubstituteGenericType(GenericFields, field);
        }
        // With no object, nothing more is cached; for non-type symbols the method returns null,
        // and the next call tries again.
        if (pObject != null)
        {
            ParentObject = pObject;
            if (Context.Binder == null)
                return null;
            // The runtime type supplies the generic arguments, which are substituted into the
            // declared type. If a runtime type exists, the arguments are read again from that
            // result and substituted once more into the declared type.
            Context.Binder.ResolveRuntimeType(pObject, out pRuntime);
            ResolvedGenericFields = Context.GetGenericArguments(pRuntime);

            if (ResolvedGenericFields != null)
            {
                ResolvedField = Context.SubstituteGenericType(ResolvedGenericFields, field);
            }

            if (pRuntime != null)
            {
                ResolvedGenericFields = Context.GetGenericArguments(ResolvedField);
                ResolvedField = Context.SubstituteGenericType(ResolvedGenericFields, field);
            }
            else
            {
                ResolvedField = field;
            }
        }
        return ResolvedField;
    }

    public override PropertyBase GetOwner()
    {
        return Owner;
    }

    public override bool IsArray
    {
        get
        {
            uint dw;
            // A null reference never counts as an array, and this check reads the object through
            // Context.GetObject on every call.
            if (IsNull) return false;
            if (OverrideField != null)
                return 0 != (OverrideKind & enum_FIELD_KIND.FIELD_TYPE_ARRAY);
            else if ((Kind & enum_FIELD_KIND.FIELD_TYPE_ARRAY) != 0)
                return true;
            else if (FieldInfoData.bstrType != null && FieldInfoData.bstrType.Contains("["))
            {
                // The array kind bit may sit only on the resolved type; a declared type name such
                // as "int[]" contains "[", so the type is resolved and its kind is checked.
                IDebugField pDbg = GetMyType();
                if (pDbg != null && (pDbg.GetKind(out dw) == HRESULT.S_OK) && (dw & (uint)enum_FIELD_KIND.FIELD_TYPE_ARRAY) != 0)
                    return true;
            }
            return false;
        }
    }

    public override bool IsValueType
    {
        get
        {

            if (m_iIsValueType == 1)
                return true;
            if (m_iIsValueType == 2)
                return false;

            // The override type takes precedence; otherwise this may trigger full type resolution
            // through GetMyType.
            IDebugField m_pFieldToUse = (OverrideField != null) ? OverrideField : GetMyType();

            uint kind = 0;
            if (m_pFieldToUse != null)
                m_pFieldToUse.GetKind(out kind);

            // Primitive, struct and union kinds are value types without further lookup.
            if ((kind & (uint)(enum_FIELD_KIND.FIELD_TYPE_PRIMITIVE | enum_FIELD_KIND.FIELD_TYPE_STRUCT | enum_FIELD_KIND.FIELD_TYPE_UNION)) != 0)
            {
                m_iIsValueType = 1;
                return true;
            }

            IDebugClassField pClass = m_pFieldToUse as IDebugClassField;
            if (pClass != null)
            {
                // Class fields are checked after generic substitution; if that does not yield a
                // class field, the answer is cached as false.
                pClass = Context.SubstituteGenericType(ResolvedGenericFields, pClass) as IDebugClassField;
                if (pClass == null)
                {
                    m_iIsValueType = 2;
                    return false;
                }

                HACK_FIELD_INFO info;
                ((IHACKDebugField)pClass).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out info);

                // Only a type named exactly "System.ValueType" counts here; every other class is
                // cached as false.
                if (info.bstrName == "System.ValueType")
                {
                    m_iIsValueType = 1;
                    return true;
                }
            }

            m_iIsValueType = 2;
            return false;
        }
    }

    public override bool IsEnum
    {
        get
        {

            if (OverrideField != null)
                return 0 != (OverrideKind & enum_FIELD_KIND.FIELD_TYPE_ENUM);
            else
                return 0 != (Kind & enum_FIELD_KIND.FIELD_TYPE_ENUM);
        }
    }

    public override bool IsNull
    {
        get
        {
            // A missing object is treated as null, as is any non-zero result from IsNullReference.
            IDebugObject pObject = Context.GetObject(this);
            if (pObject == null)
                return true;

            int pf;
            pObject.IsNullReference(out pf);
            return !(pf == 0);
        }
    }

    public override bool IsStatic
    {
        get
        {
            return (0 != ((Kind & enum_FIELD_KIND.FIELD_KIND_TYPE))) || (0 != (FieldInfoData.dwModifiers & enum_FIELD_MODIFIERS.FIELD_MOD_STATIC));
        }
    }

    public override bool IsType
    {
        get
        {
            return 0 != ((((Kind & enum_FIELD_KIND.FIELD_KIND_TYPE))));
        }
    }

    /// <summary>
    /// Turns the property into an instance member: it sets FIELD_SYM_MEMBER, clears FIELD_KIND_TYPE
    /// and the static modifier, so both IsStatic and IsType become false afterwards.
    /// </summary>
    public virtual void IgnoreStatic()
    {
        Kind |= enum_FIELD_KIND.FIELD_SYM_MEMBER;
        Kind &= ~enum_FIELD_KIND.FIELD_KIND_TYPE;
        FieldInfoData.dwModifiers &= ~enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;
    }

    public override IDebugField OverrideType
    {
        get
        {
            return OverrideField;
        }
        set
        {
            // Setting null clears only OverrideField; OverrideInfo and OverrideKind keep earlier
            // values, but IsArray and IsEnum read OverrideKind only while OverrideField is
            // non-null.
            OverrideField = value;
            if (OverrideField != null)
            {
                HACK_FIELD_INFO info;
                ((IHACKDebugField)OverrideField).GetInfo(enum_FIELD_INFO_FIELDS.FIF_ALL, out info);
                OverrideInfo = info;
                uint dw;
                OverrideField.GetKind(out dw);
                OverrideKind = (enum_FIELD_KIND)dw;
            }
        }
    }

    public override void SetName(string strName)
    {
        // Takes precedence over the field's own name and over "self" for both Name and FullName in
        // GetPropertyInfo.
        CustomName = strName;
    }

    public override int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
    {
        ppDerivedMost = null;
        return 0x00040541;
    }

    public override int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
    {
        try
        {
            // The string is evaluated as an assignment to this property, and any exception becomes
            // E_FAIL.
            return Context.EvaluateAssignment(pszValue, dwTimeout, this);
        }
        catch
        {
            return HRESULT.E_FAIL;
        }
    }

    internal override object GetRawValue()
    {
        object vValue;
        // Array is tested before enum, so an array of enums is described as an array.
        if (this.IsArray)
            vValue = Context.GetArrayDescription(GenericFields, this);
        else if (this.IsEnum)
            vValue = Context.GetEnumValue(this);
        else
            vValue = Context.GetValue(this);
        return vValue;
    }

    public bool ShowInheritedFlag
    {
        get
        {
            return ShowInherited;
        }
        set
        {
            ShowInherited = value;
        }
    }

    public bool ShowStaticFlag
    {
        get
        {
            return ShowStatic;
        }
        set
        {
            ShowStatic = value;
        }
    }

    /// <summary>
    /// This and the members that follow return E_NOTIMPL with null or zero outputs, or E_NOTIMPL
    /// alone where there is no output.
    /// </summary>
    public override int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
    {
        pExtendedInfo = null;
        return HRESULT.E_NOTIMPL;
    }

    public override int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
    {
        ppMemoryBytes = null;
        return HRESULT.E_NOTIMPL;
    }

    public override int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
    {
        ppMemory = null;
        return HRESULT.E_NOTIMPL;
    }

    public override int GetParent(out IDebugProperty2 ppParent)
    {
        ppParent = null;
        return HRESULT.E_NOTIMPL;
    }

    public override int GetReference(out IDebugReference2 ppReference)
    {
        ppReference = null;
        return HRESULT.E_NOTIMPL;
    }

    public override int GetSize(out uint pdwSize)
    {
        pdwSize = 0;
        return HRESULT.E_NOTIMPL;
    }

    public override int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgs, IDebugReference2 pValue, uint dwTimeout)
    {
        return HRESULT.E_NOTIMPL;
    }

    public override int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgs, DEBUG_PROPERTY_INFO[] rgPropertyInfo)
    {
        // The radix is stored on the shared context before any value is formatted, so FormatValue
        // below uses the caller's radix.
        Context.Radix = dwRadix;
        enum_DEBUGPROP_INFO_FLAGS infoFlags = (enum_DEBUGPROP_INFO_FLAGS)dwFields;
        enum_DEBUGPROP_INFO_FLAGS pdiField = 0;
        // DEBUG_PROPERTY_INFO is a struct, so this is a copy; rgPropertyInfo must hold at least
        // one element, and the copy is written back at the end. Attribute bits already present
        // from the caller are kept and only ORed into.
        DEBUG_PROPERTY_INFO pi = rgPropertyInfo[0];
        pi.pProperty = null;
        bool fNull = false;

        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME) != 0)
        {
            if (CustomName != null)
            {
                pi.bstrFullName = CustomName;
            }
            else
            {
                // The 'this' symbol is always shown under the Prirara name "self" unless a custom
                // name was set.
                if ((Kind & enum_FIELD_KIND.FIELD_SYM_THIS) != 0)
                    pi.bstrFullName = "self";
                else
                    pi.bstrFullName = FieldInfoData.bstrFullName;
            }
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
        }
        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME) != 0)
        {
            if (CustomName != null)
            {
                pi.bstrName = CustomName;
            }
            else
            {
                if ((Kind & enum_FIELD_KIND.FIELD_SYM_THIS) != 0)
                    pi.bstrName = "self";
                else
                    pi.bstrName = FieldInfoData.bstrName;
            }
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
        }
        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE) != 0)
        {
            // The System.Type lookup runs once per instance; when it yields nothing, the debug
            // type name is used, or the resource text for an unknown type.
            if (!TypeResolved)
            {
                m_typeStored = Context.GetFieldSystemType(this);
            }
            TypeResolved = true;
            if (m_typeStored == null)
            {
                IDebugField pTypeField = GetMyType();
                if (pTypeField != null)
                {
                    pi.bstrType = Context.GetTypeName(pTypeField);
                }
                else
                {
                    pi.bstrType = BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEUnknown;
                }
            }
            else
            {
                pi.bstrType = m_typeStored.ToString();
            }
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
        }
        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP) != 0)
        {
            pi.pProperty = this;
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
        }
        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE) != 0)
        {
            // fNull stays false unless the value is requested, and it is set before the expansion
            // check below uses it.
            object vValue = GetRawValue();
            fNull = vValue == null;
            pi.bstrValue = Context.FormatValue(vValue);
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
        }
        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE_AUTOEXPAND) != 0 || (infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB) != 0)
        {
            if (!TypeResolved)
            {
                m_typeStored = Context.GetFieldSystemType(this);
            }
            TypeResolved = true;
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE_AUTOEXPAND;
            // The expandable bit 0x1 is set only when there is no System.Type, the value is not
            // null and the property is not an enum. Arrays also need GetCount to succeed with a
            // non-zero count, so an array of length 0 stays collapsed. The VALUE_AUTOEXPAND field
            // flag is reported even when only ATTRIB was requested.
            if (!(m_typeStored != null || fNull || IsEnum))
            {
                if (IsArray)
                {
                    uint iCount;
                    IDebugArrayObject pArrayObject = Context.GetObject(this) as IDebugArrayObject;
                    if (pArrayObject != null && pArrayObject.GetCount(out iCount) == 0 && iCount != 0)
                    {
                        pi.dwAttrib = pi.dwAttrib | (enum_DBG_ATTRIB_FLAGS)0x1ul;
                    }
                }
                else
                {
                    pi.dwAttrib = pi.dwAttrib | (enum_DBG_ATTRIB_FLAGS)0x1ul;
                }
            }

        }

        if ((infoFlags & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB) != 0)
        {
            // Attribute bits from ToConstants are added using the base modifiers and Kind;
            // subclasses may later replace parts of them.
            pi.dwAttrib |= (enum_DBG_ATTRIB_FLAGS)ParsedExpression.ToConstants(FieldInfoData.dwModifiers, Kind);
            pdiField |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;
            if (!TypeResolved)
            {
                m_typeStored = Context.GetFieldSystemType(this);
            }
            TypeResolved = true;
            // A System.String type adds bit 0x4000.
            if (m_typeStored == typeof(string))
            {
                pi.dwAttrib |= (enum_DBG_ATTRIB_FLAGS)0x4000ul;
            }
            if (m_typeStored == typeof(bool))
            {
                pi.dwAttrib |= (enum_DBG_ATTRIB_FLAGS)0x100ul;
                // A bool type adds 0x100, and the value is read again here so that 0x200 is added
                // when it is true.
                object v = GetRawValue();
                if (v is bool && (bool)v == true)
                {
                    pi.dwAttrib |= (enum_DBG_ATTRIB_FLAGS)0x200ul;
                }
            }
        }

        pi.dwFields = pdiField;
        // Writes the edited copy back into the caller's array; pi.dwFields lists only the parts
        // filled above.
        rgPropertyInfo[0] = pi;	// Struct to struct assignment

        return HRESULT.S_OK;
    }
}
