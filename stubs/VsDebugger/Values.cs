// Stand-in for the Visual Studio debugger's memory side (the host is not rebuilt): the values of a
// stopped program as IDebugObject objects, the binder that finds them and runs method calls, the
// symbol provider and the code address. Compiled into tests/011_BranoMex.Tests.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio.Debugger.Interop;

namespace VsDebugger
{
    /// <summary>A value in the stopped program: raw bytes, or members for an object; null when IsNull.</summary>
    public class DebugValue : IDebugObject
    {
        public Field RuntimeType;
        public byte[] Bytes = new byte[0];
        public bool IsNull;
        public Dictionary<Field, DebugValue> Members = new Dictionary<Field, DebugValue>();

        public DebugValue(Field runtimeType) { RuntimeType = runtimeType; }

        public static DebugValue Of(Field type, int value) { return new DebugValue(type) { Bytes = BitConverter.GetBytes(value) }; }
        public static DebugValue Of(Field type, bool value) { return new DebugValue(type) { Bytes = BitConverter.GetBytes(value) }; }
        public static DebugValue Of(Field type, string value) { return new DebugValue(type) { Bytes = Encoding.Unicode.GetBytes(value + "\0") }; }

        public int ToInt32() { return BitConverter.ToInt32(Bytes, 0); }

        public int GetSize(out uint pnSize) { pnSize = (uint)Bytes.Length; return Field.S_OK; }

        public int GetValue(byte[] pValue, uint nSize)
        {
            Array.Copy(Bytes, pValue, Math.Min(nSize, (uint)Bytes.Length));
            return Field.S_OK;
        }

        public int SetValue(byte[] pValue, uint nSize)
        {
            Bytes = new byte[nSize];
            Array.Copy(pValue, Bytes, nSize);
            return Field.S_OK;
        }

        public int IsNullReference(out int pfIsNull) { pfIsNull = IsNull ? 1 : 0; return Field.S_OK; }
        public int IsEqual(IDebugObject pObject, out int pfIsEqual) { pfIsEqual = ReferenceEquals(this, pObject) ? 1 : 0; return Field.S_OK; }
        public int IsReadOnly(out int pfIsReadOnly) { pfIsReadOnly = 0; return Field.S_OK; }
        public int IsProxy(out int pfIsProxy) { pfIsProxy = 0; return Field.S_OK; }
        /// <summary>The reference now names pObject's value (its type, bytes, members, or null).</summary>
        public int SetReferenceValue(IDebugObject pObject)
        {
            var value = (DebugValue)pObject;
            RuntimeType = value.RuntimeType; Bytes = value.Bytes; IsNull = value.IsNull; Members = value.Members;
            return Field.S_OK;
        }
        public int GetMemoryContext(ref IDebugMemoryContext2 pContext) { return Field.E_NOTIMPL; }
        public int GetManagedDebugObject(out IDebugManagedObject ppObject) { ppObject = null; return Field.E_NOTIMPL; }
    }

    /// <summary>
    /// An array: its elements in row-major order; one dimension from 0 unless Lengths (one a
    /// dimension) and LowerBounds are given.
    /// </summary>
    public class ArrayValue : DebugValue, IDebugArrayObject2
    {
        public List<DebugValue> Elements = new List<DebugValue>();
        public uint[] Lengths, LowerBounds;

        public ArrayValue(ArrayField type) : base(type) { }

        public int GetCount(out uint pdwElements) { pdwElements = (uint)Elements.Count; return Field.S_OK; }
        public int GetRank(out uint pdwRank) { pdwRank = Lengths == null ? 1 : (uint)Lengths.Length; return Field.S_OK; }

        public int GetDimensions(uint dwCount, uint[] dwDimensions)
        {
            if (Lengths == null)
                dwDimensions[0] = (uint)Elements.Count;
            else
                Array.Copy(Lengths, dwDimensions, Math.Min(dwCount, (uint)Lengths.Length));
            return Field.S_OK;
        }

        public int HasBaseIndices(out int pfHasBaseIndices) { pfHasBaseIndices = LowerBounds == null ? 0 : 1; return Field.S_OK; }

        /// <summary>As through COM, only dwRank bounds come back.</summary>
        public int GetBaseIndices(uint dwRank, uint[] dwIndices)
        {
            if (LowerBounds != null)
                Array.Copy(LowerBounds, dwIndices, Math.Min(dwRank, (uint)LowerBounds.Length));
            return Field.S_OK;
        }

        public int GetElement(uint dwIndex, out IDebugObject ppElement)
        {
            ppElement = dwIndex < Elements.Count ? Elements[(int)dwIndex] : null;
            return ppElement == null ? Field.S_FALSE : Field.S_OK;
        }

        public int GetElements(out IEnumDebugObjects ppEnum) { ppEnum = null; return Field.E_NOTIMPL; }
    }

    /// <summary>A method bound to its target; Evaluate runs the method's body in the stopped program.</summary>
    public class FunctionValue : DebugValue, IDebugFunctionObject, IDebugFunctionObject2
    {
        private readonly MethodField method;
        private readonly SymbolProvider symbols;

        public FunctionValue(MethodField method, SymbolProvider symbols) : base(method) { this.method = method; this.symbols = symbols; }

        public int Evaluate(IDebugObject[] ppParams, IntPtr dwParams, uint dwEvalFlags, uint dwTimeout, out IDebugObject ppResult)
        {
            bool isStatic = (method.Modifiers & enum_FIELD_MODIFIERS.FIELD_MOD_STATIC) != 0;
            var args = new List<DebugValue>();
            for (int index = isStatic ? 0 : 1; index < (int)dwParams; index++)
                args.Add((DebugValue)ppParams[index]);
            ppResult = method.Body(isStatic ? null : (DebugValue)ppParams[0], args.ToArray());
            return Field.S_OK;
        }

        public int Evaluate(IDebugObject[] ppParams, IntPtr dwParams, uint dwTimeout, out IDebugObject ppResult)
        {
            return Evaluate(ppParams, dwParams, 0, dwTimeout, out ppResult);
        }

        /// <summary>An argument of a primitive type, typed by the provider's System.* type.</summary>
        public int CreatePrimitiveObject(enum_OBJECT_TYPE ot, out IDebugObject ppObject)
        {
            string[] names = { "System.Boolean", "System.Char", "System.SByte", "System.Byte", "System.Int16", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Object", "System.Object", "System.Object" };
            var value = new DebugValue(symbols.Find(names[(int)ot]));
            value.IsNull = ot == enum_OBJECT_TYPE.OBJECT_TYPE_NULL;
            ppObject = value;
            return Field.S_OK;
        }

        public int CreateStringObject(string pcstrString, out IDebugObject ppOjbect)
        {
            ppOjbect = Of(symbols.Find("System.String"), pcstrString);
            return Field.S_OK;
        }

        public int CreateObjectNoConstructor(IDebugField pClassField, out IDebugObject ppObject)
        {
            ppObject = new DebugValue((Field)pClassField);
            return Field.S_OK;
        }

        public int CreateObject(IDebugFunctionObject pConstructor, uint dwArgs, IDebugObject[] pArgs, out IDebugObject ppObject) { ppObject = null; return Field.E_NOTIMPL; }
        public int CreateObject(IDebugFunctionObject pConstructor, uint dwArgs, IDebugObject[] pArgs, uint dwEvalFlags, uint dwTimeout, out IDebugObject ppObject) { ppObject = null; return Field.E_NOTIMPL; }
        public int CreateArrayObject(enum_OBJECT_TYPE ot, IDebugField pClassField, uint dwRank, uint[] dwDims, uint[] dwLowBounds, out IDebugObject ppObject) { ppObject = null; return Field.E_NOTIMPL; }
        public int CreateStringObjectWithLength(string pcstrString, uint uiLength, out IDebugObject ppObject) { return CreateStringObject(pcstrString.Substring(0, (int)uiLength), out ppObject); }
    }

    /// <summary>Finds the value of a symbol in the stopped frame, or of a member in an object.</summary>
    public class Binder : IDebugBinder
    {
        public readonly Dictionary<Field, DebugValue> Frame = new Dictionary<Field, DebugValue>();
        public DebugValue This;
        private readonly SymbolProvider symbols;

        public Binder(SymbolProvider symbols) { this.symbols = symbols; }

        public int Bind(IDebugObject pContainer, IDebugField pField, out IDebugObject ppObject)
        {
            DebugValue found = null;
            var method = pField as MethodField;
            if (method != null)
                found = new FunctionValue(method, symbols);
            else if (pContainer != null)
                ((DebugValue)pContainer).Members.TryGetValue((Field)pField, out found);
            else if (pField is ClassField && (((Field)pField).Kind & enum_FIELD_KIND.FIELD_SYM_THIS) != 0)
                found = This;
            else if (pField is Field)
                Frame.TryGetValue((Field)pField, out found);
            ppObject = found;
            return found == null ? Field.S_FALSE : Field.S_OK;
        }

        public int ResolveRuntimeType(IDebugObject pObject, out IDebugField ppResolved)
        {
            ppResolved = pObject == null ? null : ((DebugValue)pObject).RuntimeType;
            return Field.S_OK;
        }

        public int GetFunctionObject(out IDebugFunctionObject ppFunction)
        {
            ppFunction = new FunctionValue(null, symbols);
            return Field.S_OK;
        }

        public int ResolveDynamicType(IDebugDynamicField pDynamic, out IDebugField ppResolved) { ppResolved = null; return Field.E_NOTIMPL; }
        public int GetMemoryContext(IDebugField pField, uint dwConstant, out IDebugMemoryContext2 ppMemCxt) { ppMemCxt = null; return Field.E_NOTIMPL; }
    }

    /// <summary>The code address the program is stopped at, inside one method.</summary>
    public class Address : IDebugAddress
    {
        public MethodField Method;

        public Address(MethodField method) { Method = method; }

        public int GetAddress(DEBUG_ADDRESS[] pAddress) { return Field.E_NOTIMPL; }
    }

    /// <summary>Knows the program's types by name and which method an address lies in.</summary>
    public class SymbolProvider : IDebugSymbolProvider
    {
        private readonly List<Field> types = new List<Field>();

        public T AddType<T>(T type) where T : Field
        {
            types.Add(type);
            return type;
        }

        public Field Find(string name, NAME_MATCH match = NAME_MATCH.nmCaseSensitive)
        {
            foreach (Field type in types)
                if (string.Equals(type.Name, name, match == NAME_MATCH.nmCaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                    return type;
            return null;
        }

        public int GetTypeByName(string pszClassName, NAME_MATCH nameMatch, out IDebugField ppField)
        {
            ppField = Find(pszClassName, nameMatch);
            return ppField == null ? Field.S_FALSE : Field.S_OK;
        }

        public int GetClassTypeByName(string pszClassName, NAME_MATCH nameMatch, out IDebugClassField ppField)
        {
            ppField = Find(pszClassName, nameMatch) as IDebugClassField;
            return ppField == null ? Field.S_FALSE : Field.S_OK;
        }

        public int GetContainerField(IDebugAddress pAddress, out IDebugContainerField ppContainerField)
        {
            ppContainerField = pAddress == null ? null : ((Address)pAddress).Method;
            return Field.S_OK;
        }

        public int GetNamespacesUsedAtAddress(IDebugAddress pAddress, out IEnumDebugFields ppEnum)
        {
            ppEnum = new FieldEnum(new IDebugField[0]);
            return Field.S_OK;
        }

        public int Initialize(IDebugEngineSymbolProviderServices pServices) { return Field.S_OK; }
        public int Uninitialize() { return Field.S_OK; }
        public int GetField(IDebugAddress pAddress, IDebugAddress pAddressCur, out IDebugField ppField) { ppField = null; return Field.E_NOTIMPL; }
        public int GetAddressesFromPosition(IDebugDocumentPosition2 pDocPos, int fStatmentOnly, out IEnumDebugAddresses ppEnumBegAddresses, out IEnumDebugAddresses ppEnumEndAddresses) { ppEnumBegAddresses = ppEnumEndAddresses = null; return Field.E_NOTIMPL; }
        public int GetAddressesFromContext(IDebugDocumentContext2 pDocContext, int fStatmentOnly, out IEnumDebugAddresses ppEnumBegAddresses, out IEnumDebugAddresses ppEnumEndAddresses) { ppEnumBegAddresses = ppEnumEndAddresses = null; return Field.E_NOTIMPL; }
        public int GetContextFromAddress(IDebugAddress pAddress, out IDebugDocumentContext2 ppDocContext) { ppDocContext = null; return Field.E_NOTIMPL; }
        public int GetLanguage(IDebugAddress pAddress, out Guid pguidLanguage, out Guid pguidLanguageVendor) { pguidLanguage = pguidLanguageVendor = Guid.Empty; return Field.E_NOTIMPL; }
        public int GetGlobalContainer(out IDebugContainerField pField) { pField = null; return Field.E_NOTIMPL; }
        public int GetMethodFieldsByName(string pszFullName, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum) { ppEnum = null; return Field.E_NOTIMPL; }
        public int GetNextAddress(IDebugAddress pAddress, int fStatmentOnly, out IDebugAddress ppAddress) { ppAddress = null; return Field.E_NOTIMPL; }
    }
}
