namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// An instance of a generic type: the definition (GenericType) and its type arguments.
    /// </summary>
    public partial class GenericInstance : TypeReference
    {
        private TypeReference genericType;
        private readonly List<TypeReference> typeArguments = new List<TypeReference>();

        public GenericInstance(object sourceElement, OverloadResolver resolver, TypeReference genericType)
            : base(sourceElement, resolver)
        {
            this.genericType = genericType;
        }

        public override TypeKind Kind { get { return TypeKind.GenericInstance; } }
        public override bool HasMethodScope { get { return false; } }
        public TypeReference GenericType { get { return genericType; } }
        public List<TypeReference> TypeArguments { get { return typeArguments; } }
        public override TypeReference GenInstType { get { return genericType; } }
        public override int GenInstParamCount { get { return typeArguments.Count; } }

        public override TypeReference GetGenInstParam(int index)
        {
            return index >= 0 && index < typeArguments.Count ? typeArguments[index] : null;
        }

        public override bool IsValueType { get { return genericType != null && genericType.IsValueType; } }
        public override bool IsInterface { get { return genericType != null && genericType.IsInterface; } }
        public override bool IsDelegate { get { return genericType != null && genericType.IsDelegate; } }

        /// <summary>The definition's parent with this instance's arguments put in.</summary>
        public override TypeReference ParentType
        {
            get
            {
                if (genericType == null || genericType.ParentType == null) return null;
                return Resolver.InstantiateGenerics(this, typeArguments, genericType.ParentType);
            }
            set { }
        }

        public override TypeReference[] Interfaces
        {
            get
            {
                if (genericType == null) return new TypeReference[0];
                TypeReference[] result = genericType.Interfaces;
                for (int i = 0; i < result.Length; i++)
                    result[i] = Resolver.InstantiateGenerics(this, typeArguments, result[i]);
                return result;
            }
        }

        public override string FullName
        {
            get
            {
                string[] names = new string[typeArguments.Count];
                for (int i = 0; i < names.Length; i++) names[i] = Helpers.GetDisplayTypeName(typeArguments[i]);
                return (genericType == null ? "" : genericType.FullName) + "<" + string.Join(",", names) + ">";
            }
        }
    }

    /// <summary>An ordinal subrange (Low..High) of an integer type.</summary>
    public partial class IntegerSubrangeType : TypeReference
    {
        private TypeReference ordinalType;

        public IntegerSubrangeType(object sourceElement, OverloadResolver resolver, TypeReference ordinalType, long lowValue, long highValue)
            : base(sourceElement, resolver)
        {
            this.ordinalType = ordinalType;
            LowValue = lowValue;
            HighValue = highValue;
        }

        public override TypeKind Kind { get { return TypeKind.Modified; } }
        public override bool HasMethodScope { get { return false; } }
        public TypeReference OrdinalType { get { return ordinalType; } set { ordinalType = value; } }
        public override TypeReference SubType { get { return ordinalType; } }
        public long LowValue { get; set; }
        public long HighValue { get; set; }
        public override bool IsIntegerRange { get { return true; } }
        public override long Low { get { return LowValue; } }
        public override long High { get { return HighValue; } }
        public override int TypeCode { get { return ordinalType == null ? 0 : ordinalType.TypeCode; } }
        public override bool IsValueType { get { return true; } }
        public override string FullName { get { return LowValue + ".." + HighValue; } }
    }

    /// <summary>Array, pointer and by-ref types: a wrapper around one element type.</summary>
    public abstract partial class ArrayTypeBase : TypeReference
    {
        private TypeReference elementType;

        protected ArrayTypeBase(OverloadResolver resolver, TypeReference elementType) : this(null, resolver, elementType)
        {
        }

        protected ArrayTypeBase(object sourceElement, OverloadResolver resolver, TypeReference elementType) : base(sourceElement, resolver)
        {
            this.elementType = elementType;
        }

        public TypeReference ElementType { get { return elementType; } }
        public override TypeReference SubType { get { return elementType; } }
        public override bool HasMethodScope { get { return false; } }
    }

    public partial class ArrayType : ArrayTypeBase
    {
        private readonly int dimensions;
        private int[] lowBounds, highBounds;
        private readonly TypeReference baseType;

        /// <summary>
        /// An array declared with bounds (low..high per dimension) that derives from baseType; the
        /// bounds are set through LowBounds and HighBounds.
        /// </summary>
        public ArrayType(object sourceElement, OverloadResolver resolver, TypeReference baseType, TypeReference elementType)
            : base(sourceElement, resolver, elementType)
        {
            this.baseType = baseType;
            dimensions = 1;
        }

        public ArrayType(OverloadResolver resolver, TypeReference elementType) : this(resolver, elementType, 1, null, null)
        {
        }

        /// <summary>More than one dimension, or bounds, make a multi-dimensional array.</summary>
        public ArrayType(OverloadResolver resolver, TypeReference elementType, int dimensions, int[] lowBounds, int[] highBounds)
            : base(resolver, elementType)
        {
            this.dimensions = dimensions;
            this.lowBounds = lowBounds;
            this.highBounds = highBounds;
        }

        public override TypeKind Kind { get { return dimensions == 1 && lowBounds == null ? TypeKind.Array : TypeKind.MultiDimArray; } }
        public override bool IsArray { get { return true; } }

        /// <summary>With bounds set, the number of bounds is the number of dimensions.</summary>
        public override int ArrayDim { get { return lowBounds != null ? lowBounds.Length : dimensions; } }
        public override int[] LowBounds { get { return lowBounds; } set { lowBounds = value; } }
        public override int[] HighBounds { get { return highBounds; } set { highBounds = value; } }
        public override TypeReference ParentType { get { return baseType ?? Resolver.FTArrayTypeDef; } set { } }
        public override string FullName { get { return Helpers.GetDisplayTypeName(ElementType) + "[" + new string(',', dimensions - 1) + "]"; } }
    }

    public class UnmanagedPointer : ArrayTypeBase
    {
        public UnmanagedPointer(OverloadResolver resolver, TypeReference elementType) : base(resolver, elementType) { }
        public UnmanagedPointer(TypeReference elementType, object sourceElement, OverloadResolver resolver) : base(sourceElement, resolver, elementType) { }
        public override bool IsUnmanagedPtr { get { return true; } }
        public override TypeKind Kind { get { return TypeKind.Pointer; } }
        public override bool IsValueType { get { return true; } }
        public override string FullName { get { return Helpers.GetDisplayTypeName(ElementType) + "*"; } }
    }

    public class ManagedPointer : ArrayTypeBase
    {
        public ManagedPointer(OverloadResolver resolver, TypeReference elementType) : base(resolver, elementType) { }
        public ManagedPointer(object sourceElement, OverloadResolver resolver, TypeReference elementType) : base(sourceElement, resolver, elementType) { }
        public override TypeKind Kind { get { return TypeKind.ByRef; } }
        public override string FullName { get { return Helpers.GetDisplayTypeName(ElementType) + "&"; } }
    }

    /// <summary>A type with a required or optional modifier (ModifierType) on SubType.</summary>
    public partial class ModifiedType : TypeReference
    {
        private TypeReference actualType;

        public ModifiedType(OverloadResolver resolver, TypeReference actualType) : base(null, resolver)
        {
            this.actualType = actualType;
        }

        public override TypeKind Kind { get { return TypeKind.Modified; } }
        public override bool HasMethodScope { get { return false; } }
        public TypeReference ModifierType { get; set; }

        /// <summary>A modifier that only marks the type nullable; assignability looks through it (TypeReference.IsAssignable).</summary>
        public bool IsNullableModifier { get; set; }
        public override TypeReference SubType { get { return actualType; } }
        public override TypeReference ModModifierType { get { return ModifierType; } }
        public override TypeReference ModActualType { get { return actualType; } }
        public override int TypeCode { get { return actualType == null ? 0 : actualType.TypeCode; } }
        public override bool IsValueType { get { return actualType != null && actualType.IsValueType; } }
        public override string FullName { get { return actualType == null ? null : actualType.FullName; } }
    }

    /// <summary>An instance of the sequence type (one element type).</summary>
    public class SequenceType : GenericInstance
    {
        public SequenceType(OverloadResolver resolver, TypeReference genericType, TypeReference elementType)
            : base(null, resolver, genericType)
        {
            TypeArguments.Add(elementType);
        }

        public override bool IsSequence { get { return true; } }
        public override TypeReference SubType { get { return GetGenInstParam(0); } }
    }

    /// <summary>An instance of the future type (one value type).</summary>
    public partial class FutureType : GenericInstance
    {
        public FutureType(OverloadResolver resolver, TypeReference genericType, TypeReference valueType)
            : base(null, resolver, genericType)
        {
            TypeArguments.Add(valueType);
        }

        public override bool IsFuture { get { return true; } }
        public override TypeReference SubType { get { return GetGenInstParam(0); } }
    }
}
