/*
 * Defines the abstract base for debugger properties, implementing IDebugProperty2. The interface's
 * EnumChildren and GetPropertyInfo take enum flags; they forward to public abstract overloads that
 * take plain uint and ulong flags, so subclasses implement only the numeric versions. Each
 * subclass must also report its type, owner, field, raw value, a clone, and whether it is an enum,
 * array, static, null or value type. GetObject, ParamCount, HasResult and IsType get virtual
 * defaults that subclasses may override.
 */
#pragma warning disable

namespace DebugProperties
{
    using Microsoft.VisualStudio.Debugger.Interop;
    using System;
    using System.Runtime.InteropServices;

    internal abstract class PropertyBase : IDebugProperty2
    {
        /// <summary>
        /// Public mutable field with no initial value; nothing in this class sets or reads it.
        /// </summary>
        public IDebugObject DebugObject;

        public abstract void SetName(string name);
        public abstract IDebugField GetField();
        public abstract PropertyBase GetOwner();
        public virtual IDebugObject GetObject() => 
            null;

        /// <summary>
        /// These defaults describe a non-callable value: no parameters, a result present, and not a
        /// type.
        /// </summary>
        public virtual int ParamCount =>
            0;

        public virtual bool HasResult =>
            true;

        public virtual bool IsType =>
            false;

        public abstract IDebugField[] GetMyGenInfo();
        public abstract IDebugField GetMyType();
        /// <summary>
        /// The enum-to-integer casts keep the bit values unchanged, so a subclass testing fields
        /// &amp; 1 sees the same bits the debugger passed in.
        /// </summary>
        int IDebugProperty2.EnumChildren(enum_DEBUGPROP_INFO_FLAGS fields, uint radix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS attributeFilter, string nameFilter, uint timeout, out IEnumDebugPropertyInfo2 enumerator) =>
            EnumChildren((uint) fields, radix, ref guidFilter, (ulong) attributeFilter, nameFilter, timeout, out enumerator);
        int IDebugProperty2.GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS fields, uint radix, uint timeout, IDebugReference2[] argumentRefs, uint argumentCount, DEBUG_PROPERTY_INFO[] propertyInfo) =>
            GetPropertyInfo((uint) fields, radix, timeout, argumentRefs, argumentCount, propertyInfo);
        public abstract int EnumChildren(uint fields, uint radix, ref Guid guidFilter, ulong attributeFilter, string nameFilter, uint timeout, out IEnumDebugPropertyInfo2 enumerator);
        public abstract int GetDerivedMostProperty(out IDebugProperty2 derivedMost);
        public abstract int GetExtendedInfo(ref Guid guidExtendedInfo, out object extendedInfo);
        public abstract int GetMemoryBytes(out IDebugMemoryBytes2 memoryBytes);
        public abstract int GetMemoryContext(out IDebugMemoryContext2 memoryContext);
        public abstract int GetParent(out IDebugProperty2 parent);
        public abstract int GetPropertyInfo(uint fields, uint radix, uint timeout, IDebugReference2[] argumentRefs, uint argumentCount, DEBUG_PROPERTY_INFO[] propertyInfo);
        public abstract int GetReference(out IDebugReference2 reference);
        public abstract int GetSize(out uint size);
        public abstract int SetValueAsReference(IDebugReference2[] argumentRefs, uint argumentCount, IDebugReference2 value, uint timeout);
        public abstract int SetValueAsString(string text, uint radix, uint timeout);
        public abstract ValueKind Type { get; }
        public abstract PropertyBase Clone();
        internal abstract object GetRawValue();
        public abstract bool IsEnum { get; }
        public abstract bool IsArray { get; }
        public abstract bool IsStatic { get; }
        public abstract bool IsNull { get; }
        /// <summary>
        /// Settable so a caller can impose a debug type over the one the value would report;
        /// ValueProperty's GetMyType returns it before anything else.
        /// </summary>
        public abstract IDebugField OverrideType { get; set; }
        public abstract bool IsValueType { get; }
    }
}
