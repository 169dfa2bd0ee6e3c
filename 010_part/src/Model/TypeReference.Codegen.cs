namespace CoreModel
{
    /// <summary>What the back end keeps on a type.</summary>
    public partial class TypeReference
    {
        /// <summary>The back end's handle of the type (an App.Codegen.ITypeScope, or its definition info); null until emitted.</summary>
        public object Payload { get; set; }

        /// <summary>The full name as an upper-case key (the names the back end compares attribute types with).</summary>
        public string UpperFullName { get { return Helpers.ToUpperFast(FullName); } }
    }

    public partial class ModifiedType
    {
        /// <summary>An optional modifier (modopt); otherwise it is required (modreq).</summary>
        public bool IsOptional { get; set; }

        /// <summary>ILMethods' name for the modified type (ModActualType): a by-reference parameter of void takes a temp's address.</summary>
        public TypeReference BaseType { get { return ModActualType; } set { actualType = value; } }
    }

    public partial class ArrayType
    {
        /// <summary>The type the array is emitted as instead (a fixed buffer's struct); null when none.</summary>
        public TypeReference ReplacementType { get; set; }

        private MethodSymbol getter, setter, addresser, constructor;

        /// <summary>
        /// The array's element accessors, as the runtime gives them to arrays of more than one
        /// dimension (or of array elements): Get(i1..in) returns the element, Set(i1..in, value)
        /// stores it, Address(i1..in) returns a reference to it. The code generator calls them for
        /// such arrays' loads, stores and addresses.
        /// </summary>
        public MethodSymbol GetMethod { get { return getter ?? (getter = MakeAccessor("Get", SubType, ParameterMode.Value, false)); } }
        public MethodSymbol SetMethod { get { return setter ?? (setter = MakeAccessor("Set", null, ParameterMode.Value, true)); } }
        public MethodSymbol AddressMethod { get { return addresser ?? (addresser = MakeAccessor("Address", SubType, ParameterMode.Var, false)); } }

        /// <summary>
        /// The constructor new arrays of this type are made with: one length per dimension, or none
        /// when the bounds are declared (the lengths are the type's own; MemberBuilder creates such
        /// fields and locals without an initializer).
        /// </summary>
        public MethodSymbol Constructor
        {
            get
            {
                if (constructor == null)
                {
                    constructor = new MethodSymbol();
                    constructor.Name = ".ctor";
                    constructor.MethodKind = MethodKind2.Constructor;
                    constructor.DeclaringType = this;
                    if (HighBounds == null)
                        for (int i = 0; i < ArrayDim; i++)
                            constructor.AddParameter(new ParameterSymbol("length" + i, Resolver == null ? null : Resolver.FInt32TypeDef));
                }
                return constructor;
            }
        }

        private MethodSymbol MakeAccessor(string name, TypeReference result, ParameterMode resultMode, bool takesValue)
        {
            MethodSymbol method = new MethodSymbol();
            method.Name = name;
            method.DeclaringType = this;
            for (int i = 0; i < ArrayDim; i++)
                method.AddParameter(new ParameterSymbol("index" + i, Resolver == null ? null : Resolver.FInt32TypeDef));
            if (takesValue)
                method.AddParameter(new ParameterSymbol("value", SubType));
            if (result != null)
            {
                method.Result = new ParameterSymbol(null, result);
                method.Result.Modifier = resultMode;
            }
            return method;
        }
    }

    public partial class IntegerSubrangeType
    {
        /// <summary>
        /// The subrange spans its whole ordinal type (e.g. 0..255 of Byte), so a store into it needs
        /// no range check. Unknown ordinal kinds (and UInt64, whose top does not fit in Low/High)
        /// answer false: they keep the check.
        /// </summary>
        public bool IsFullRange
        {
            get
            {
                long min, max;
                switch (ordinalType == null ? -1 : ordinalType.TypeCode)
                {
                    case 1: min = 0; max = 1; break;
                    case 2: min = char.MinValue; max = char.MaxValue; break;
                    case 3: min = sbyte.MinValue; max = sbyte.MaxValue; break;
                    case 4: min = byte.MinValue; max = byte.MaxValue; break;
                    case 5: min = short.MinValue; max = short.MaxValue; break;
                    case 6: min = ushort.MinValue; max = ushort.MaxValue; break;
                    case 7: min = int.MinValue; max = int.MaxValue; break;
                    case 8: min = uint.MinValue; max = uint.MaxValue; break;
                    case 9: min = long.MinValue; max = long.MaxValue; break;
                    default: return false;
                }
                return Low == min && High == max;
            }
        }
    }

    public partial class FutureType
    {
        /// <summary>The type a future is emitted as when it has one; null emits the future instance.</summary>
        public TypeReference ElementType { get; set; }
    }

    public partial class ContextInfo
    {
        /// <summary>The app domain the permission sets of security attributes are built in (made on first use).</summary>
        public BackEnd.AppDomainHolder SecurityDomain { get; set; }
    }
}
