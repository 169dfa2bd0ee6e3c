// Stand-in for the metadata elements of BranoMex.Prirara.PERWAPI, the PE-writer library 010's
// output side is written against (outside code no registry serves). Compiled into 010_part. Only
// the members 010 calls. Each element stands for a Mono.Cecil definition or reference, which does
// the actual writing; tokens are Cecil's, so they are final once the file has been written.
using System;
using System.Collections.Generic;
using Mono.Cecil;

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>
    /// A type as it appears in a signature. Resolve gives the Cecil type for the module written.
    /// </summary>
    public abstract class TypeSignature : BranoMex.Prirara.PERWAPI.MetaDataElement
    {
        internal abstract Mono.Cecil.TypeReference Resolve(ModuleDefinition module);

        public override uint GetToken()
        {
            return 0;
        }
    }

    /// <summary>
    /// The built-in types, taken from the module's own type system when written.
    /// </summary>
    public sealed class PrimitiveType : TypeSignature
    {
        public static readonly PrimitiveType Void = new PrimitiveType("Void");
        public static readonly PrimitiveType Boolean = new PrimitiveType("Boolean");
        public static readonly PrimitiveType Char = new PrimitiveType("Char");
        public static readonly PrimitiveType Int8 = new PrimitiveType("SByte");
        public static readonly PrimitiveType UInt8 = new PrimitiveType("Byte");
        public static readonly PrimitiveType Int16 = new PrimitiveType("Int16");
        public static readonly PrimitiveType UInt16 = new PrimitiveType("UInt16");
        public static readonly PrimitiveType Int32 = new PrimitiveType("Int32");
        public static readonly PrimitiveType UInt32 = new PrimitiveType("UInt32");
        public static readonly PrimitiveType Int64 = new PrimitiveType("Int64");
        public static readonly PrimitiveType UInt64 = new PrimitiveType("UInt64");
        public static readonly PrimitiveType Float32 = new PrimitiveType("Single");
        public static readonly PrimitiveType Float64 = new PrimitiveType("Double");
        public static readonly PrimitiveType String = new PrimitiveType("String");
        public static readonly PrimitiveType Object = new PrimitiveType("Object");
        public static readonly PrimitiveType IntPtr = new PrimitiveType("IntPtr");
        public static readonly PrimitiveType UIntPtr = new PrimitiveType("UIntPtr");
        public static readonly PrimitiveType TypedRef = new PrimitiveType("TypedReference");

        private readonly string name;

        private PrimitiveType(string name)
        {
            this.name = name;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return (Mono.Cecil.TypeReference) typeof(TypeSystem).GetProperty(this.name).GetValue(module.TypeSystem, null);
        }
    }

    /// <summary>
    /// A type with a required or optional custom modifier.
    /// </summary>
    public partial class ModifiedType : TypeSignature
    {
        private readonly TypeSignature type;
        private BranoMex.Prirara.PERWAPI.MetaDataItem modifier;
        private readonly bool required;

        public ModifiedType(TypeSignature type, BranoMex.Prirara.PERWAPI.MetaDataItem modifier, bool required)
        {
            this.type = type;
            this.modifier = modifier;
            this.required = required;
        }

        public TypeSignature GetUnmodifiedType()
        {
            return this.type;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            if (this.required)
            {
                return new RequiredModifierType(this.modifier.Resolve(module), this.type.Resolve(module));
            }
            return new OptionalModifierType(this.modifier.Resolve(module), this.type.Resolve(module));
        }
    }

    /// <summary>
    /// A member of a type (method or field).
    /// </summary>
    public abstract class MetaDataMember : BranoMex.Prirara.PERWAPI.MetaDataElement
    {
    }

    /// <summary>
    /// A method that code can call (definition or reference).
    /// </summary>
    public abstract partial class AttributeConstructorRef : MetaDataMember
    {
        public abstract string MemberName { get; }

        public abstract BranoMex.Prirara.PERWAPI.MetaDataElement GetParent();

        internal abstract MethodReference Resolve(ModuleDefinition module);
    }

    /// <summary>
    /// A field that code can load or store (definition or reference).
    /// </summary>
    public abstract class FieldRef : MetaDataMember
    {
        internal abstract Mono.Cecil.FieldReference Resolve(ModuleDefinition module);
    }

    /// <summary>
    /// A field defined in the file being written.
    /// </summary>
    public class FieldDef : FieldRef
    {
        internal readonly FieldDefinition Definition;

        internal FieldDef(FieldDefinition definition)
        {
            this.Definition = definition;
        }

        internal override Mono.Cecil.FieldReference Resolve(ModuleDefinition module)
        {
            return this.Definition;
        }

        internal override ICustomAttributeProvider AttributeOwner
        {
            get { return this.Definition; }
        }

        internal override ModuleDefinition OwnerModule
        {
            get { return this.Definition.Module; }
        }

        public override uint GetToken()
        {
            return this.Definition.MetadataToken.ToUInt32();
        }
    }

    /// <summary>
    /// A class defined in the file being written.
    /// </summary>
    public class ClassDef : BranoMex.Prirara.PERWAPI.MetaDataItem
    {
        internal readonly TypeDefinition Definition;
        internal readonly List<FieldDef> Fields = new List<FieldDef>();

        internal ClassDef(TypeDefinition definition)
            : base(definition.Namespace, definition.Name)
        {
            this.Definition = definition;
        }

        public List<FieldDef> GetFields()
        {
            return this.Fields;
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return this.Definition;
        }

        internal override ICustomAttributeProvider AttributeOwner
        {
            get { return this.Definition; }
        }

        internal override ModuleDefinition OwnerModule
        {
            get { return this.Definition.Module; }
        }

        public override uint GetToken()
        {
            return this.Definition.MetadataToken.ToUInt32();
        }
    }

    /// <summary>
    /// A method parameter. Name and type may be filled in after the method's parameters are set,
    /// up to the time the file is written.
    /// </summary>
    public class Param
    {
        public string Name;
        public TypeSignature Type;
        internal ParameterTypeBuilder Source;

        public Param(string name, TypeSignature type)
        {
            this.Name = name;
            this.Type = type;
        }
    }

    [Flags]
    public enum LocalFlags
    {
        None = 0,
        Pinned = 1,
    }

    /// <summary>
    /// A parameter or local variable slot of a method. Its type may be set up to the time the
    /// method is completed; as a parameter it takes custom attributes and marshalling info, which
    /// are written with it.
    /// </summary>
    public partial class ParameterTypeBuilder : BranoMex.Prirara.PERWAPI.MetaDataElement
    {
        public LocalFlags Flags;
        public string Name;
        public TypeSignature Type;
        private BranoMex.Prirara.PERWAPI.SafeArrayMarshalSpec marshal;
        private readonly List<KeyValuePair<AttributeConstructorRef, byte[]>> attributes = new List<KeyValuePair<AttributeConstructorRef, byte[]>>();
        private ParameterDefinition definition;

        public ParameterTypeBuilder(LocalFlags flags, string name, TypeSignature type)
        {
            this.Flags = flags;
            this.Name = name;
            this.Type = type;
        }

        public void SetMarshalInfo(BranoMex.Prirara.PERWAPI.SafeArrayMarshalSpec spec)
        {
            this.marshal = spec;
        }

        public override void AddCustomAttribute(AttributeConstructorRef constructor, byte[] blob)
        {
            this.attributes.Add(new KeyValuePair<AttributeConstructorRef, byte[]>(constructor, blob));
        }

        public override uint GetToken()
        {
            return this.definition == null ? 0 : this.definition.MetadataToken.ToUInt32();
        }

        /// <summary>
        /// Writes the marshalling info and attributes into the parameter made for this slot.
        /// </summary>
        internal void WriteTo(ParameterDefinition parameter, ModuleDefinition module)
        {
            this.definition = parameter;
            parameter.Attributes |= (ParameterAttributes) this.parameterFlags;
            if (this.marshal != null)
            {
                parameter.MarshalInfo = this.marshal.ToMarshalInfo(module);
                parameter.Attributes |= ParameterAttributes.HasFieldMarshal;
            }
            foreach (KeyValuePair<AttributeConstructorRef, byte[]> attribute in this.attributes)
            {
                parameter.CustomAttributes.Add(new CustomAttribute(attribute.Key.Resolve(module), attribute.Value));
            }
        }
    }

    /// <summary>
    /// A generic parameter of a method or class.
    /// </summary>
    public partial class GenericParam : TypeSignature
    {
        internal readonly GenericParameter Parameter;

        internal GenericParam(GenericParameter parameter)
        {
            this.Parameter = parameter;
        }

        public string Name
        {
            get { return this.Parameter.Name; }
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            return this.Parameter;
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>
    /// Base of everything that gets a metadata token in the written file. Elements that are
    /// definitions of this file take custom attributes.
    /// </summary>
    public abstract class MetaDataElement
    {
        public abstract uint GetToken();

        internal virtual ICustomAttributeProvider AttributeOwner
        {
            get { return null; }
        }

        internal virtual ModuleDefinition OwnerModule
        {
            get { return null; }
        }

        /// <summary>
        /// blob is the attribute's value blob (ECMA-335 II.23.3), prolog included.
        /// </summary>
        public virtual void AddCustomAttribute(AttributeConstructorRef constructor, byte[] blob)
        {
            if (this.AttributeOwner == null)
            {
                throw new NotSupportedException("Custom attributes go on definitions of the file being written.");
            }
            this.AttributeOwner.CustomAttributes.Add(new CustomAttribute(constructor.Resolve(this.OwnerModule), blob));
        }

        /// <summary>
        /// Attaches a permission set (its serialized blob) with its security action.
        /// </summary>
        internal static void AddSecurity(ISecurityDeclarationProvider owner, ConstantKind action, byte[] blob)
        {
            owner.SecurityDeclarations.Add(new SecurityDeclaration((SecurityAction) action, blob));
        }
    }

    /// <summary>
    /// A named class (defined here or referenced from another assembly).
    /// </summary>
    public abstract partial class MetaDataItem : TypeSignature
    {
        public string NameSpace;
        public string Name;

        protected MetaDataItem(string nameSpace, string name)
        {
            this.NameSpace = nameSpace;
            this.Name = name;
        }
    }
}
