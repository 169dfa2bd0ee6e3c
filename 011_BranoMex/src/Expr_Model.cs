/*
 * Wraps debugger data for display in a Visual Studio expression evaluator. Two placeholder items
 * carry only text, one of them also an address, and show that text through ToString.
 * ObjectFieldProperty builds on FieldPropertyBase: it takes its name, kind and static state from a
 * member field and uses a separate type field as its declared type, then adjusts the attribute
 * bits the base reports in GetPropertyInfo. ReadOnlyFieldProperty fixes that type field as the
 * override type and rewrites the attribute bits again on top of ObjectFieldProperty's result.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;

///////////////////////////////////////////////////////////////////////////
//
// TextItem
//
internal class TextItem : DebugPlaceholder
{
    /// <summary>
    /// Returned by both Text and ToString, so the displayed text follows any later assignment to
    /// Text.
    /// </summary>
    private string m_str;

    public TextItem(string strText)
    {
        m_str = strText;
    }

    public string Text
    {
        get
        {
            return m_str;
        }
        set
        {
            m_str = value;
        }
    }

    public override string ToString()
    {
        return m_str;
    }
}

///////////////////////////////////////////////////////////////////////////
//
// AddressedItem
//
internal class AddressedItem : DebugPlaceholder
{
    private string m_strText;
    /// <summary>
    /// Kept alongside the text and exposed through Address, but ToString shows only the text.
    /// </summary>
    private ulong m_nAddress;

    public AddressedItem(string strText, ulong nAddress)
    {
        m_strText = strText;
        m_nAddress = nAddress;
    }

    public string Text
    {
        get
        {
            return m_strText;
        }
        set
        {
            m_strText = value;
        }
    }

    public ulong Address
    {
        get
        {
            return m_nAddress;
        }
        set
        {
            m_nAddress = value;
        }
    }

    public override string ToString()
    {
        return m_strText;
    }
}

///////////////////////////////////////////////////////////////////////////
//
// ReadOnlyFieldProperty
//
internal class ReadOnlyFieldProperty : ObjectFieldProperty
{
    /// <summary>
    /// The setter discards every assignment, so the type field that the constructor installs
    /// through base.OverrideType stays in place for the object's lifetime.
    /// </summary>
    public override IDebugField OverrideType
    {
        get
        {
            return base.OverrideType;
        }
        set
        {
        }
    }

    public override int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] prgpArgs, uint dwArgs, DEBUG_PROPERTY_INFO[] rgPropertyInfo)
    {
        int hr = base.GetPropertyInfo(dwFields, dwRadix, dwTimeout, prgpArgs, dwArgs, rgPropertyInfo);
        // Clears every bit in mask 0x8000F1F0000 and then sets 0x20. Of the bits
        // ObjectFieldProperty ORs in (0x10001020010), 0x20000 and 0x1000000 fall inside the mask
        // and are removed here. The bit 0x10 and the optional 0x40 survive.
        rgPropertyInfo[0].dwAttrib = (rgPropertyInfo[0].dwAttrib & ~(enum_DBG_ATTRIB_FLAGS)0x8000F1F0000ul) | (enum_DBG_ATTRIB_FLAGS)0x20ul;
        return hr;
    }

    public ReadOnlyFieldProperty(ParsedExpression peParent, IDebugField pField, PropertyBase pOwner, IDebugObject pObject, IDebugField pTypeField, IDebugField[] prgGenInfo)
        : base(peParent, pField, pOwner, pObject, pTypeField, prgGenInfo)
    {
        // Goes through the base setter directly because this class's own setter ignores values.
        // The base setter also loads OverrideInfo and OverrideKind, which IsArray and IsEnum then
        // read in place of Kind.
        base.OverrideType = pTypeField;
    }
}

///////////////////////////////////////////////////////////////////////////
//
// ObjectFieldProperty
//
internal class ObjectFieldProperty : InternalDebugProperty
{
    private IDebugObject m_pObject;
    private IDebugField m_pField;
    /// <summary>
    /// The type field given to the constructor; GetMyType falls back to it when no override type is
    /// set, and Clone passes it on again.
    /// </summary>
    private IDebugField m_pFieldBase;
    private IDebugPropertyField m_pProperty;
    private PropertyBase[] m_pPropArguments;
    /// <summary>
    /// Exposed as HasChildren; when true, GetPropertyInfo adds bit 0x40 to the attributes.
    /// </summary>
    private bool m_fDereference;
    private enum_FIELD_MODIFIERS m_fieldModifiers;
    /// <summary>
    /// Set once in the constructor and cleared only by IgnoreStatic; IsStatic reads it instead of
    /// the base test on Kind and modifiers.
    /// </summary>
    private bool m_fStatic;

    public IDebugPropertyField PropertyField
    {
        get
        {
            return m_pProperty;
        }
        set
        {
            m_pProperty = value;
        }
    }

    public PropertyBase[] Children
    {
        get
        {
            return m_pPropArguments;
        }
        set
        {
            m_pPropArguments = value;
        }
    }

    public bool HasChildren
    {
        get
        {
            return m_fDereference;
        }
        set
        {
            m_fDereference = value;
        }
    }

    public override bool IsStatic
    {
        get
        {
            return m_fStatic;
        }
    }

    /// <summary>
    /// The base receives pTypeField as its field, so the base constructor reads kind and info from
    /// the type, and pTypeField must be non-null. This body then overwrites Kind and sets the name
    /// from pField. With a null pField the object keeps the type's Kind, gets no custom name and
    /// m_fStatic stays false.
    /// </summary>
    public ObjectFieldProperty(ParsedExpression peParent, IDebugField pField, PropertyBase pOwner, IDebugObject pObject, IDebugField pTypeField, IDebugField[] prgGenInfo)
        : base(peParent, pTypeField, pOwner, prgGenInfo)
    {
        if (pField != null)
        {
            HACK_FIELD_INFO info;
            ((IHACKDebugField)pField).GetInfo(enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out info);
            // The static modifier is copied into both info records so that code reading
            // FieldInfoData, such as the base IsStatic and the ToConstants call in the base
            // GetPropertyInfo, treats the member as static.
            if ((info.dwModifiers & enum_FIELD_MODIFIERS.FIELD_MOD_STATIC) != 0)
            {
                FieldInfoData.dwModifiers |= enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;
                OverrideInfo.dwModifiers |= enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;
            }
        }

        m_pObject = pObject;
        m_pField = pField;
        m_pFieldBase = pTypeField;

        if (pField != null)
        {
            HACK_FIELD_INFO fieldInfo;
            ((IHACKDebugField)pField).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME | enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out fieldInfo);
            // Stored as CustomName, which the base GetPropertyInfo prefers over the field's own
            // name and over "self".
            SetName(fieldInfo.bstrName);

            uint pf;
            pField.GetKind(out pf);
            Kind = (enum_FIELD_KIND)pf;

            m_fieldModifiers = fieldInfo.dwModifiers;
            // Special-name members whose names start with get_ or set_ have the bits under
            // FIELD_TYPE_MASK replaced by FIELD_TYPE_INNERCLASS. For example, get_Count keeps its
            // other Kind bits but reports the inner-class type bit.
            if ((fieldInfo.dwModifiers & enum_FIELD_MODIFIERS.FIELD_MOD_SPECIAL_NAME) != 0)
            {
                if (fieldInfo.bstrName.StartsWith("get_") || fieldInfo.bstrName.StartsWith("set_"))
                {
                    Kind = (Kind & ~enum_FIELD_KIND.FIELD_TYPE_MASK) | enum_FIELD_KIND.FIELD_TYPE_INNERCLASS;
                }
            }
            // Static if the member is itself a type or carries the static modifier.
            m_fStatic = ((pf & (uint)enum_FIELD_KIND.FIELD_KIND_TYPE) != 0) || ((fieldInfo.dwModifiers & enum_FIELD_MODIFIERS.FIELD_MOD_STATIC) != 0);
        }
    }

    /// <summary>
    /// Rebuilds the object from the constructor inputs. Children, HasChildren, PropertyField, a
    /// later SetName and an IgnoreStatic call are therefore not carried over to the copy.
    /// </summary>
    public override PropertyBase Clone()
    {
        return new ObjectFieldProperty(Context, m_pField, Owner, m_pObject, m_pFieldBase, GenericFields);
    }

    public override IDebugObject GetObject()
    {
        return m_pObject;
    }

    public override int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgs, DEBUG_PROPERTY_INFO[] rgPropertyInfo)
    {
        int hr = base.GetPropertyInfo(dwFields, dwRadix, dwTimeout, rgpArgs, dwArgs, rgPropertyInfo);
        if (m_fDereference)
        {
            rgPropertyInfo[0].dwAttrib |= (enum_DBG_ATTRIB_FLAGS)0x40ul;
        }
        // These fixed bits are added on every call, after the optional 0x40.
        rgPropertyInfo[0].dwAttrib |= (enum_DBG_ATTRIB_FLAGS)0x10001020010ul;
        if (Kind != 0)
        {
            // ToConstants gets this member's own modifiers and Kind. Only bits under
            // 0xFF0000000000 are kept, and they replace that span in dwAttrib only when one is
            // set, so a zero result leaves the span the base wrote.
            ulong visVisibility = (ulong)ParsedExpression.ToConstants(m_fieldModifiers, Kind);
            visVisibility &= 0xFF0000000000ul;
            if (visVisibility != 0)
            {
                rgPropertyInfo[0].dwAttrib = (rgPropertyInfo[0].dwAttrib & ~(enum_DBG_ATTRIB_FLAGS)0xFF0000000000ul) | (enum_DBG_ATTRIB_FLAGS)visVisibility;
            }
        }
        return hr;
    }

    public override ValueKind Type
    {
        get
        {
            return ValueKind.NONE;
        }
    }

    /// <summary>
    /// Caches its result in ResolvedField. The first call picks OverrideType, or else the
    /// constructor's type field, substitutes generic arguments and stores the result before the
    /// Binder check. A call that returns null because there is no Binder therefore still leaves a
    /// value, and the next call returns it from the cache.
    /// </summary>
    public override IDebugField GetMyType()
    {
        if (ResolvedField != null)
            return ResolvedField;
        else
        {
            if (OverrideType != null)
                ResolvedField = OverrideType;
            else
                ResolvedField = m_pFieldBase;

            // Resolve type
            ResolvedField = Context.SubstituteGenericType(GenericFields, ResolvedField);
            if (Context.Binder == null)
                return null;
            if (ResolvedField != null)
            {
                // The base GetMyGenInfo returns these arguments, so a child built with this object
                // as owner and no generic info of its own inherits them.
                ResolvedGenericFields = Context.GetGenericArguments(ResolvedField);
            }
            return ResolvedField;
        }
    }

    /// <summary>
    /// Clears only m_fStatic. Unlike the base version, it leaves Kind and the static modifier in
    /// FieldInfoData unchanged, so ToConstants still sees them.
    /// </summary>
    public override void IgnoreStatic()
    {
        m_fStatic = false;
    }
}
