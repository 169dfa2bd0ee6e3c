// Stand-in for the marshalling descriptors of BranoMex.Prirara.PERWAPI, the PE-writer library
// 010's output side is written against (outside code no registry serves). Compiled into 010_part.
// Only the members 010 calls. The descriptor is written by Mono.Cecil as a field's or parameter's
// marshalling info (ECMA-335 II.23.4).
using System.Collections.Generic;
using Mono.Cecil;

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>
    /// A native type code. The codes ECMA-335 defines have one shared instance each.
    /// </summary>
    public class NativeTypeSpec
    {
        private static readonly Dictionary<byte, NativeTypeSpec> known = new Dictionary<byte, NativeTypeSpec>();

        internal readonly byte Code;

        public NativeTypeSpec(byte code)
        {
            this.Code = code;
        }

        /// <summary>
        /// The shared instance for a defined code, or null for any other value.
        /// </summary>
        public static NativeTypeSpec Find(short code)
        {
            if (code < 0 || code > byte.MaxValue || !System.Enum.IsDefined(typeof(NativeType), (NativeType) code))
            {
                return null;
            }
            lock (known)
            {
                NativeTypeSpec result;
                if (!known.TryGetValue((byte) code, out result))
                {
                    result = new NativeTypeSpec((byte) code);
                    known[(byte) code] = result;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// How a field or parameter is marshalled: its native type and, by kind, the element type,
    /// sizes, safe-array subtype or custom marshaler.
    /// </summary>
    public class SafeArrayMarshalSpec
    {
        private readonly MetaDataElement owner;
        private readonly NativeTypeSpec nativeType;
        public VariantKind ArraySubType = (VariantKind) NativeType.Max;
        public string MarshalCookie;
        public string MarshalType;
        public NativeTypeKind SafeArraySubType;
        public string SafeArrayUserDefinedSubType;
        public int SizeConst = -1;
        public int SizeParamIndex = -1;

        public SafeArrayMarshalSpec(MetaDataElement owner, NativeTypeSpec nativeType)
        {
            this.owner = owner;
            this.nativeType = nativeType;
        }

        internal MarshalInfo ToMarshalInfo(ModuleDefinition module)
        {
            NativeType native = (NativeType) this.nativeType.Code;
            switch (native)
            {
                case NativeType.SafeArray:
                    SafeArrayMarshalInfo safeArray = new SafeArrayMarshalInfo();
                    safeArray.ElementType = (VariantType) this.SafeArraySubType;
                    return safeArray;
                case NativeType.Array:
                    ArrayMarshalInfo array = new ArrayMarshalInfo();
                    array.ElementType = (NativeType) this.ArraySubType;
                    if (this.SizeParamIndex >= 0)
                    {
                        array.SizeParameterIndex = this.SizeParamIndex;
                    }
                    if (this.SizeConst >= 0)
                    {
                        array.Size = this.SizeConst;
                    }
                    return array;
                case NativeType.FixedArray:
                    FixedArrayMarshalInfo fixedArray = new FixedArrayMarshalInfo();
                    fixedArray.ElementType = (NativeType) this.ArraySubType;
                    fixedArray.Size = this.SizeConst;
                    return fixedArray;
                case NativeType.FixedSysString:
                    FixedSysStringMarshalInfo fixedString = new FixedSysStringMarshalInfo();
                    fixedString.Size = this.SizeConst;
                    return fixedString;
                case NativeType.CustomMarshaler:
                    CustomMarshalInfo custom = new CustomMarshalInfo();
                    custom.Cookie = this.MarshalCookie ?? "";
                    if (this.MarshalType != null)
                    {
                        // "Namespace.Name" or "Namespace.Name, Assembly".
                        int comma = this.MarshalType.IndexOf(',');
                        string name = comma < 0 ? this.MarshalType : this.MarshalType.Substring(0, comma).Trim();
                        IMetadataScope scope = comma < 0 ? null : AssemblyNameReference.Parse(this.MarshalType.Substring(comma + 1).Trim());
                        int dot = name.LastIndexOf('.');
                        custom.ManagedType = new Mono.Cecil.TypeReference(dot < 0 ? "" : name.Substring(0, dot), name.Substring(dot + 1), module, scope);
                    }
                    return custom;
                default:
                    return new MarshalInfo(native);
            }
        }
    }
}
