using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    /// <summary>
    /// FIELD_INFO with typed flag members, as the evaluator reads it through IHACKDebugField.
    /// </summary>
    public struct HACK_FIELD_INFO
    {
        public enum_FIELD_INFO_FIELDS dwFields;
        public string bstrFullName;
        public string bstrName;
        public string bstrType;
        public enum_FIELD_MODIFIERS dwModifiers;
    }

    /// <summary>
    /// Redeclares the first two slots of IDebugField (same IID), so a field's info comes back in an
    /// out struct and its kind as the enum.
    /// </summary>
    [ComImport, Guid("c2e34eb1-8b9d-11d2-9014-00c04fa38338"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHACKDebugField
    {
        [PreserveSig]
        int GetInfo(enum_FIELD_INFO_FIELDS dwFields, out HACK_FIELD_INFO pFieldInfo);
        [PreserveSig]
        int GetKind(out enum_FIELD_KIND pdwKind);
    }

    /// <summary>
    /// The IDebugProperty3 members the evaluator's properties implement, with GetStringChars handing
    /// back a string.
    /// </summary>
    [Guid("94e1e004-0672-423d-ad62-78783def1e76")]
    internal interface IHackDebugProperty3 : IDebugProperty2
    {
        int GetStringCharLength(out uint pLen);
        int GetStringChars(uint buflen, out string pstrString, out uint pceltFetched);
        int CreateObjectID();
        int DestroyObjectID();
        int GetCustomViewerCount(out uint pcelt);
        int GetCustomViewerList(uint celtSkip, uint celtRequested, DEBUG_CUSTOM_VIEWER[] rgViewers, out uint pceltFetched);
        int SetValueAsStringWithError(string pszValue, uint dwRadix, uint dwTimeout, out string errorString);
    }
}

namespace Microsoft.VisualStudio.Debugger.Interop
{
    /// <summary>
    /// The DBG_ATTRIB_* property attribute bits as one 64-bit flag set.
    /// </summary>
    [Flags]
    internal enum Constants : ulong
    {
        DBG_ATTRIB_VALUE_ERROR = 0x20,
        DBG_ATTRIB_VALUE_SIDE_EFFECT = 0x40,
        DBG_ATTRIB_VALUE_BOOLEAN = 0x100,
        DBG_ATTRIB_VALUE_BOOLEAN_TRUE = 0x200,
        DBG_ATTRIB_ACCESS_PUBLIC = 0x20000,
        DBG_ATTRIB_DATA = 0x10000000000
    }
}
