/*
 * Wraps a plain CLR value, which may be an exception, as a debugger property that offers no
 * children, memory, reference or parent. GetPropertyInfo fills only the requested parts of a
 * DEBUG_PROPERTY_INFO from that value. An exception shows as an error value, and an enum-kind
 * OverrideType changes both the shown type and the shown value. GetMyType maps primitive runtime
 * types to debug class types through the evaluator's symbol provider. SetValueAsString hands
 * assignment back to the evaluator, and most other IDebugProperty2 members return E_NOTIMPL.
 */
namespace DebugProperties
{
    using Microsoft.VisualStudio.Debugger.Interop;
    using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
    using BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties;
    using System;
    using System.Runtime.InteropServices;

    internal class ValueProperty : PropertyBase
    {
        /// <summary>
        /// Passed unchanged to every GetClassTypeByName lookup in GetMyType.
        /// </summary>
        private const NAME_MATCH FullNameMatch = (NAME_MATCH) 2;

        private string name;
        private object value;
        private IDebugField overrideType;
        private ParsedExpression evaluator;

        /// <summary>
        /// Returns a default-constructed ValueKind on every read.
        /// </summary>
        public override ValueKind Type =>
            new ValueKind();

        public override IDebugField[] GetMyGenInfo() => 
            null;

        public override IDebugField OverrideType
        {
            get => 
                this.overrideType;
            set
            {
                this.overrideType = value;
            }
        }

        public override bool IsNull =>
            (this.value == null);

        /// <summary>
        /// The clone gets the same evaluator, name and value but no OverrideType, since the
        /// constructor never sets one.
        /// </summary>
        public override PropertyBase Clone() => 
            new ValueProperty(this.evaluator, this.name, this.value);

        internal override object GetRawValue() => 
            this.value;

        /// <summary>
        /// Resolution order: an OverrideType wins even over a null value; otherwise null yields
        /// null; otherwise the value's TypeCode picks a System type name. For example, an int 7
        /// gives TypeCode.Int32 and a lookup of System.Int32.
        /// </summary>
        public override IDebugField GetMyType()
        {
            if (this.overrideType != null)
            {
                return this.overrideType;
            }
            if (this.value == null)
            {
                return null;
            }
            IDebugClassField debugType = null;
            // Type codes without a case, such as Object or DBNull, leave debugType null; the
            // lookups' HRESULTs are not checked, so debugType is returned as the call left it.
            switch (System.Type.GetTypeCode(this.RawValue.GetType()))
            {
                case TypeCode.Boolean:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Boolean", FullNameMatch, out debugType);
                    break;

                case TypeCode.Byte:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Byte", FullNameMatch, out debugType);
                    break;

                case TypeCode.Int16:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Int16", FullNameMatch, out debugType);
                    break;

                case TypeCode.Int32:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Int32", FullNameMatch, out debugType);
                    break;

                case TypeCode.Int64:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Int64", FullNameMatch, out debugType);
                    break;

                case TypeCode.SByte:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.SByte", FullNameMatch, out debugType);
                    break;

                case TypeCode.UInt16:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.UInt16", FullNameMatch, out debugType);
                    break;

                case TypeCode.UInt32:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.UInt32", FullNameMatch, out debugType);
                    break;

                case TypeCode.UInt64:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.UInt64", FullNameMatch, out debugType);
                    break;

                case TypeCode.Char:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Char", FullNameMatch, out debugType);
                    break;

                case TypeCode.DateTime:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.DateTime", FullNameMatch, out debugType);
                    break;

                case TypeCode.Decimal:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Decimal", FullNameMatch, out debugType);
                    break;

                case TypeCode.Double:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Double", FullNameMatch, out debugType);
                    break;

                case TypeCode.Single:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.Single", FullNameMatch, out debugType);
                    break;

                case TypeCode.String:
                    this.evaluator.SymbolProvider.GetClassTypeByName("System.String", FullNameMatch, out debugType);
                    break;
            }
            return debugType;
        }

        /// <summary>
        /// Null and strings count as reference types; any other non-null value reports true,
        /// whatever its runtime type.
        /// </summary>
        public override bool IsValueType
        {
            get
            {
                if (this.value == null)
                {
                    return false;
                }
                if (System.Type.GetTypeCode(this.RawValue.GetType()) == TypeCode.String)
                {
                    return false;
                }
                return true;
            }
        }

        public object RawValue =>
            this.value;

        /// <summary>
        /// The array and enum checks use the held value's runtime type, not OverrideType.
        /// </summary>
        public override bool IsArray =>
            (this.value is Array);

        public override bool IsEnum =>
            (this.value is Enum);

        public override bool IsStatic =>
            false;

        public ValueProperty(ParsedExpression evaluator, string name, object value)
        {
            this.name = name;
            this.value = value;
            this.evaluator = evaluator;
        }

        public override int GetPropertyInfo(uint fields, uint radix, uint timeout, IDebugReference2[] argumentRefs, uint argumentCount, DEBUG_PROPERTY_INFO[] propertyInfo)
        {
            // Works on a copy of propertyInfo[0], since DEBUG_PROPERTY_INFO is a struct. dwFields
            // starts at zero, so only the parts filled below are marked valid. Each raw bit tested
            // in fields matches the flag set in its block: 1 full name, 2 name, 4 type, 8 value,
            // 0x10 attributes, 0x20 the property itself.
            DEBUG_PROPERTY_INFO di = propertyInfo[0];
            di.dwFields = 0;
            di.pProperty = null;
            if ((fields & 1) != 0)
            {
                di.bstrFullName = this.name;
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            }
            if ((fields & 2) != 0)
            {
                di.bstrName = this.name;
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
            }
            if ((fields & 4) != 0)
            {
                // Type name: an enum OverrideType supplies its own name through IHACKDebugField;
                // exceptions get no type; null shows as System.Object; anything else uses its
                // runtime type, so 5 gives System.Int32.
                if (this.OverrideType is IDebugEnumField)
                {
                    HACK_FIELD_INFO hack_field_info;
                    ((IHACKDebugField) this.OverrideType).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out hack_field_info);
                    di.bstrType = hack_field_info.bstrName;
                }
                else if (this.value is Exception)
                {
                    di.bstrType = null;
                }
                else if (this.value == null)
                {
                    di.bstrType = "System.Object";
                }
                else
                {
                    di.bstrType = this.value.GetType().ToString();
                }
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
            }
            if ((fields & 0x20) != 0)
            {
                di.pProperty = this;
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
            }
            if ((fields & 8) != 0)
            {
                // SideEffectException is tested before Exception because it derives from Exception
                // and would otherwise show its own Message instead of the side-effects resource
                // text.
                if (this.value is SideEffectException)
                {
                    di.bstrValue = Resources.msgEESideEffectsError;
                }
                else if (this.value is Exception)
                {
                    di.bstrValue = ((Exception) this.value).Message;
                }
                else
                {
                    // An enum literal shows its element's name, as a value read from memory does.
                    di.bstrValue = this.evaluator.FormatValue(this.OverrideType is IDebugEnumField ? this.evaluator.GetEnumValue(this) : this.value);
                }
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
            }
            if ((fields & 0x10) != 0)
            {
                // Attributes default to public data. An exception replaces them with the error
                // flag, and a SideEffectException gets the error and side-effect flags. A bool
                // true gets both boolean flags; a bool false gets only DBG_ATTRIB_VALUE_BOOLEAN.
                Constants flags = Constants.DBG_ATTRIB_DATA | Constants.DBG_ATTRIB_ACCESS_PUBLIC;
                if (this.value is SideEffectException)
                {
                    flags = Constants.DBG_ATTRIB_VALUE_ERROR | Constants.DBG_ATTRIB_VALUE_SIDE_EFFECT;
                }
                else if (this.value is Exception)
                {
                    flags = Constants.DBG_ATTRIB_VALUE_ERROR;
                }
                if ((this.value != null) && (this.value.GetType() == typeof(bool)))
                {
                    flags |= Constants.DBG_ATTRIB_VALUE_BOOLEAN;
                    if ((bool) this.value)
                    {
                        flags |= Constants.DBG_ATTRIB_VALUE_BOOLEAN_TRUE;
                    }
                }
                di.dwAttrib = (enum_DBG_ATTRIB_FLAGS) flags;
                di.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;
            }
            // di is a copy, so without this write-back the caller's array would keep its old
            // contents.
            propertyInfo[0] = di;
            return 0;
        }

        public override int SetValueAsString(string text, uint radix, uint timeout)
        {
            int num;
            try
            {
                // The evaluator receives the text, the timeout and this property; its HRESULT is
                // passed through, while any exception it throws becomes E_FAIL.
                num = this.evaluator.EvaluateAssignment(text, timeout, this);
            }
            catch
            {
                num = -2147467259;
            }
            return num;
        }

        /// <summary>
        /// Returns E_NOTIMPL with a null enumerator even when the value is an array; this method
        /// and those below set their out parameters to null or zero before returning E_NOTIMPL.
        /// </summary>
        public override int EnumChildren(uint fields, uint radix, ref Guid guidFilter, ulong attributeFilter, string nameFilter, uint timeout, out IEnumDebugPropertyInfo2 enumerator)
        {
            enumerator = null;
            return -2147467263;
        }

        public override int GetDerivedMostProperty(out IDebugProperty2 derivedMost)
        {
            derivedMost = null;
            return -2147467263;
        }

        public override int GetExtendedInfo(ref Guid guidExtendedInfo, out object extendedInfo)
        {
            extendedInfo = null;
            return -2147467263;
        }

        public override int GetMemoryBytes(out IDebugMemoryBytes2 memoryBytes)
        {
            memoryBytes = null;
            return -2147467263;
        }

        public override int GetMemoryContext(out IDebugMemoryContext2 memoryContext)
        {
            memoryContext = null;
            return -2147467263;
        }

        public override int GetParent(out IDebugProperty2 parent)
        {
            parent = null;
            return -2147467263;
        }

        public override int GetReference(out IDebugReference2 reference)
        {
            reference = null;
            return -2147467263;
        }

        public override int GetSize(out uint size)
        {
            size = 0;
            return -2147467263;
        }

        public override int SetValueAsReference(IDebugReference2[] argumentRefs, uint argumentCount, IDebugReference2 value, uint timeout) => 
            -2147467263;

        /// <summary>
        /// A value property has no field and no owner; both GetField and GetOwner return null.
        /// </summary>
        public override IDebugField GetField() => 
            null;

        public override PropertyBase GetOwner() => 
            null;

        /// <summary>
        /// Changes both the full name and the short name that GetPropertyInfo reports, since both
        /// come from this one field.
        /// </summary>
        public override void SetName(string name)
        {
            this.name = name;
        }
    }
}

/// <summary>
/// Exception type with no members of its own; ValueProperty shows it with the side-effects resource
/// message and the side-effect attribute instead of the exception's Message.
/// </summary>
internal class SideEffectException : System.Exception
{
    public SideEffectException()
    {
    }
}
