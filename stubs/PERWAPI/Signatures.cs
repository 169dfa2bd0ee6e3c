// Stand-in for the signature and constant elements of BranoMex.Prirara.PERWAPI (see Elements.cs):
// array, pointer, by-ref and generic-instance signatures, references to generic parameters, and
// the constant values of marshalling descriptors and permission entries. Compiled into 010_part.
// Each signature resolves to the Mono.Cecil type it stands for.
using System;
using System.Collections.Generic;
using Mono.Cecil;

namespace BranoMex.Prirara.PERWAPI
{
    public enum ModifierKind
    {
        Required,
        Optional,
    }

    public partial class ModifiedType
    {
        public ModifiedType(TypeSignature type, ModifierKind kind, BranoMex.Prirara.PERWAPI.MetaDataItem modifier)
            : this(type, modifier, kind == ModifierKind.Required)
        {
        }

        /// <summary>Sets the modifier class once it has been resolved.</summary>
        public void SetModifierClass(BranoMex.Prirara.PERWAPI.MetaDataItem modifier)
        {
            this.modifier = modifier;
        }

        /// <summary>The modifier class; null when it could not be resolved.</summary>
        public BranoMex.Prirara.PERWAPI.MetaDataItem GetModifierClass()
        {
            return this.modifier;
        }
    }

    public abstract partial class AttributeConstructorRef
    {
        /// <summary>The generic method instantiated with the type arguments.</summary>
        public AttributeConstructorRef MakeGenericInstance(TypeSignature[] arguments)
        {
            return new MethodSpec(this, arguments);
        }

        /// <summary>A generic method with its type arguments.</summary>
        private sealed class MethodSpec : AttributeConstructorRef
        {
            private readonly AttributeConstructorRef method;
            private readonly TypeSignature[] arguments;

            internal MethodSpec(AttributeConstructorRef method, TypeSignature[] arguments)
            {
                this.method = method;
                this.arguments = arguments;
            }

            public override string MemberName
            {
                get { return this.method.MemberName; }
            }

            public override BranoMex.Prirara.PERWAPI.MetaDataElement GetParent()
            {
                return this.method.GetParent();
            }

            internal override MethodReference Resolve(ModuleDefinition module)
            {
                GenericInstanceMethod result = new GenericInstanceMethod(this.method.Resolve(module));
                foreach (TypeSignature argument in this.arguments)
                {
                    result.GenericArguments.Add(argument.Resolve(module));
                }
                return result;
            }

            public override uint GetToken()
            {
                return 0;
            }
        }

        /// <summary>The method's generic parameter at position (!!n).</summary>
        public TypeSignature GetGenericParameter(int position)
        {
            return new GenericParamRef(position, true);
        }
    }

    /// <summary>A single-dimension, zero-based array (T[]).</summary>
    public partial class VectorSignature : TypeSignature
    {
        private readonly TypeSignature element;

        public VectorSignature(TypeSignature element)
        {
            this.element = element;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return new ArrayType(this.element.Resolve(module));
        }
    }

    /// <summary>An array with a rank and per-dimension bounds (T[lo..hi, ...]).</summary>
    public partial class BoundArraySignature : TypeSignature
    {
        private readonly TypeSignature element;
        private readonly uint rank;
        private readonly int[] lowBounds;
        private readonly int[] highBounds;

        /// <summary>Bounds may be shorter than the rank (or empty): the missing dimensions are unbounded.</summary>
        public BoundArraySignature(TypeSignature element, uint rank, int[] lowBounds, int[] highBounds)
        {
            this.element = element;
            this.rank = rank;
            this.lowBounds = lowBounds ?? new int[0];
            this.highBounds = highBounds ?? new int[0];
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            ArrayType result = new ArrayType(this.element.Resolve(module), (int) this.rank);
            for (int i = 0; i < this.rank; i++)
            {
                int? low = i < this.lowBounds.Length ? this.lowBounds[i] : (int?) null;
                int? high = i < this.highBounds.Length ? this.highBounds[i] : (int?) null;
                result.Dimensions[i] = new ArrayDimension(low, high);
            }
            return result;
        }
    }

    /// <summary>An unmanaged pointer (T*).</summary>
    public class PointerSignature : TypeSignature
    {
        private readonly TypeSignature element;

        public PointerSignature(TypeSignature element)
        {
            this.element = element;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return new PointerType(this.element.Resolve(module));
        }
    }

    /// <summary>A managed reference (T&amp;), as var and out parameters take it.</summary>
    public class ByRefSignature : TypeSignature
    {
        private readonly TypeSignature element;

        public ByRefSignature(TypeSignature element)
        {
            this.element = element;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return new ByReferenceType(this.element.Resolve(module));
        }
    }

    /// <summary>A generic parameter named by position: !n of a type, !!n of a method.</summary>
    public class GenericParamRef : TypeSignature
    {
        private readonly int position;
        private readonly bool ofMethod;

        public GenericParamRef(int position, bool ofMethod)
        {
            this.position = position;
            this.ofMethod = ofMethod;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            // Cecil numbers a parameter by its place in its owner's list, so an owner with
            // position + 1 parameters stands for the type or method the signature belongs to
            // (a method's of this module: an instruction's operand, ldelem !!0, is looked up there).
            IGenericParameterProvider owner = this.ofMethod ? (IGenericParameterProvider) new MethodReference("", module.TypeSystem.Void, module.TypeSystem.Object) : new Mono.Cecil.TypeReference("", "", module, null);
            for (int i = 0; i <= this.position; i++)
            {
                owner.GenericParameters.Add(new GenericParameter(owner));
            }
            return owner.GenericParameters[this.position];
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{

    public abstract partial class MetaDataItem
    {
        /// <summary>The class instantiated with the type arguments (List&lt;Int32&gt;).</summary>
        public MetaDataItem Instantiate(TypeSignature[] arguments)
        {
            return new GenericInstanceItem(this, arguments);
        }

        /// <summary>The class's generic parameter at position (!n).</summary>
        public TypeSignature GetGenericParameter(uint position)
        {
            return new GenericParamRef((int) position, false);
        }

        private sealed class GenericInstanceItem : MetaDataItem
        {
            private readonly MetaDataItem generic;
            private readonly TypeSignature[] arguments;

            internal GenericInstanceItem(MetaDataItem generic, TypeSignature[] arguments)
                : base(generic.NameSpace, generic.Name)
            {
                this.generic = generic;
                this.arguments = arguments;
            }

            internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
            {
                GenericInstanceType result = new GenericInstanceType(this.generic.Resolve(module));
                foreach (TypeSignature argument in this.arguments)
                {
                    result.GenericArguments.Add(argument.Resolve(module));
                }
                return result;
            }
        }
    }

    /// <summary>A constant of a marshalling descriptor, field default or permission entry.</summary>
    public abstract class AttributeConstant
    {
        /// <summary>The value as the runtime reads it (null for a null reference).</summary>
        public abstract object Value { get; }
    }

    public class SignedIntConstant : AttributeConstant
    {
        private readonly long value;
        public SignedIntConstant(long value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class UnsignedIntConstant : AttributeConstant
    {
        private readonly ulong value;
        public UnsignedIntConstant(ulong value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class SingleConstant : AttributeConstant
    {
        private readonly float value;
        public SingleConstant(float value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class DoubleConstant : AttributeConstant
    {
        private readonly double value;
        public DoubleConstant(double value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class CharConstant : AttributeConstant
    {
        private readonly char value;
        public CharConstant(char value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class BooleanConstant : AttributeConstant
    {
        private readonly bool value;
        public BooleanConstant(bool value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class StringConstantValue : AttributeConstant
    {
        private readonly string value;
        public StringConstantValue(string value) { this.value = value; }
        public override object Value { get { return this.value; } }
    }

    public class NullConstantValue : AttributeConstant
    {
        public override object Value { get { return null; } }
    }

    public class ArrayConstantValue : AttributeConstant
    {
        private readonly AttributeConstant[] elements;
        public ArrayConstantValue(AttributeConstant[] elements) { this.elements = elements; }
        public override object Value
        {
            get
            {
                object[] result = new object[this.elements.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = this.elements[i].Value;
                }
                return result;
            }
        }
    }

    /// <summary>A type named by its assembly-qualified name (a permission entry's Type-valued property).</summary>
    public class TypeNameValue : AttributeConstant
    {
        private readonly string typeName;
        public TypeNameValue(string typeName) { this.typeName = typeName; }
        public override object Value { get { return this.typeName; } }
    }
}
