// Stand-in for more of BranoMex.Prirara.PERWAPI's definition builders (see PEFile.cs): base types,
// interfaces, overrides, generic parameters, properties and events of classes defined here, field
// types, source documents, and references to methods and fields of other assemblies. Compiled
// into 010_part; Mono.Cecil does the writing.
using System;
using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace BranoMex.Prirara.PERWAPI
{
    public partial class SourceFile
    {
        /// <summary>A document by path, language, language vendor and document type.</summary>
        public static SourceFile GetSourceFile(string path, Guid language, Guid vendor, Guid documentType)
        {
            SourceFile result = new SourceFile(path);
            result.SetLanguage(language);
            result.SetLanguageVendor(vendor);
            result.SetDocumentType(documentType);
            return result;
        }

        public void SetName(string path)
        {
            this.Document.Url = path;
        }

        public void SetLanguage(Guid language)
        {
            this.Document.LanguageGuid = language;
        }

        public void SetLanguageVendor(Guid vendor)
        {
            this.Document.LanguageVendorGuid = vendor;
        }

        public void SetDocumentType(Guid documentType)
        {
            this.Document.TypeGuid = documentType;
        }
    }

    public partial class ClassDefBuilder
    {
        public void SetSuperType(MetaDataItem superType)
        {
            this.Definition.BaseType = superType == null ? null : superType.Resolve(this.Definition.Module);
        }

        public void AddImplementedInterface(MetaDataItem type)
        {
            this.Definition.Interfaces.Add(new InterfaceImplementation(type.Resolve(this.Definition.Module)));
        }

        /// <summary>body implements declaration (a .override entry).</summary>
        public void AddMethodOverride(MethodDef body, AttributeConstructorRef declaration)
        {
            body.Definition.Overrides.Add(declaration.Resolve(this.Definition.Module));
        }

        public GenericParam AddGenericParam(string name)
        {
            GenericParameter parameter = new GenericParameter(name, this.Definition);
            this.Definition.GenericParameters.Add(parameter);
            GenericParam result = new GenericParam(parameter);
            result.OwnerItem = this;
            return result;
        }

        public void SetClassSize(int size)
        {
            this.Definition.ClassSize = size;
        }

        /// <summary>A property; its type and accessors follow from the methods given to it.</summary>
        public PropertyDefBuilder AddProperty(string name)
        {
            PropertyDefinition property = new PropertyDefinition(name, PropertyAttributes.None, this.Definition.Module.TypeSystem.Object);
            this.Definition.Properties.Add(property);
            return new PropertyDefBuilder(property);
        }

        public EventDefBuilder AddEvent(string name)
        {
            EventDefinition @event = new EventDefinition(name, EventAttributes.None, this.Definition.Module.TypeSystem.Object);
            this.Definition.Events.Add(@event);
            return new EventDefBuilder(@event);
        }
    }

    public partial class PropertyDefBuilder : MetaDataMember
    {
        internal readonly PropertyDefinition Definition;

        internal PropertyDefBuilder(PropertyDefinition definition)
        {
            this.Definition = definition;
        }

        internal override ICustomAttributeProvider AttributeOwner { get { return this.Definition; } }

        internal override ModuleDefinition OwnerModule { get { return this.Definition.Module; } }

        public override uint GetToken() { return this.Definition.MetadataToken.ToUInt32(); }
    }

    public partial class EventDefBuilder : MetaDataMember
    {
        internal readonly EventDefinition Definition;

        internal EventDefBuilder(EventDefinition definition)
        {
            this.Definition = definition;
        }

        internal override ICustomAttributeProvider AttributeOwner { get { return this.Definition; } }

        internal override ModuleDefinition OwnerModule { get { return this.Definition.Module; } }

        public override uint GetToken() { return this.Definition.MetadataToken.ToUInt32(); }
    }

    public partial class FieldDefBuilder
    {
        /// <summary>A literal field's value.</summary>
        public void SetConstant(object value)
        {
            this.Definition.Constant = value;
            this.Definition.HasDefault = true;
        }

        public FieldDefFlags GetFieldFlags()
        {
            return (FieldDefFlags) this.Definition.Attributes;
        }

        public void SetFieldType(TypeSignature type)
        {
            this.Definition.FieldType = type.Resolve(this.Definition.Module ?? this.Definition.DeclaringType.Module);
        }
    }

    public abstract partial class MetaDataItem
    {
        /// <summary>A method of this class (of another assembly), by name and signature (a generic one's with its number of type parameters).</summary>
        public AttributeConstructorRef AddMethod(string name, TypeSignature returnType, TypeSignature[] parameters, bool hasThis, int genericParameterCount = 0)
        {
            return new MethodRef(this, name, returnType, parameters, hasThis, genericParameterCount);
        }

        /// <summary>A field of this class (of another assembly).</summary>
        public FieldRef AddField(string name, TypeSignature type)
        {
            return new FieldRefItem(this, name, type);
        }
    }

    /// <summary>A method named by its class, name and signature.</summary>
    public class MethodRef : AttributeConstructorRef
    {
        private readonly TypeSignature parent;
        private readonly string name;
        private readonly TypeSignature returnType;
        private readonly TypeSignature[] parameters;
        private readonly bool hasThis;
        private readonly int genericParameterCount;

        internal MethodRef(TypeSignature parent, string name, TypeSignature returnType, TypeSignature[] parameters, bool hasThis, int genericParameterCount)
        {
            this.parent = parent;
            this.name = name;
            this.returnType = returnType;
            this.parameters = parameters;
            this.hasThis = hasThis;
            this.genericParameterCount = genericParameterCount;
        }

        public override string MemberName
        {
            get { return this.name; }
        }

        public override MetaDataElement GetParent()
        {
            return this.parent;
        }

        internal override MethodReference Resolve(ModuleDefinition module)
        {
            MethodReference result = new MethodReference(this.name, this.returnType.Resolve(module), this.parent.Resolve(module));
            result.HasThis = this.hasThis;
            for (int i = 0; i < this.genericParameterCount; i++)
            {
                result.GenericParameters.Add(new GenericParameter(result));
            }
            foreach (TypeSignature parameter in this.parameters)
            {
                result.Parameters.Add(new ParameterDefinition(parameter.Resolve(module)));
            }
            return result;
        }

        public override uint GetToken()
        {
            return 0;
        }
    }

    internal class FieldRefItem : FieldRef
    {
        private readonly MetaDataItem parent;
        private readonly string name;
        private readonly TypeSignature type;

        internal FieldRefItem(MetaDataItem parent, string name, TypeSignature type)
        {
            this.parent = parent;
            this.name = name;
            this.type = type;
        }

        internal override Mono.Cecil.FieldReference Resolve(ModuleDefinition module)
        {
            return new Mono.Cecil.FieldReference(this.name, this.type.Resolve(module), this.parent.Resolve(module));
        }

        public override uint GetToken()
        {
            return 0;
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>The In, Out and Optional attributes of a parameter (ECMA-335 II.23.1.13).</summary>
    [Flags]
    public enum ParameterFlags
    {
        None = 0,
        In = 0x1,
        Out = 0x2,
        Optional = 0x10,
    }

    public partial class ParameterTypeBuilder
    {
        private ParameterFlags parameterFlags;

        public void AddFlags(ParameterFlags flags)
        {
            this.parameterFlags |= flags;
        }
    }

    public abstract partial class AttributeConstructorRef
    {
        /// <summary>The parameter types, as the signature is resolved in a module of its own.</summary>
        public TypeSignature[] GetParams()
        {
            MethodReference method = this.Resolve(ModuleDefinition.CreateModule("signature", ModuleKind.Dll));
            TypeSignature[] result = new TypeSignature[method.Parameters.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ResolvedType(method.Parameters[i].ParameterType);
            }
            return result;
        }

        /// <summary>A type already resolved to Cecil (the parameter types GetParams hands out).</summary>
        private sealed class ResolvedType : TypeSignature
        {
            private readonly Mono.Cecil.TypeReference type;

            internal ResolvedType(Mono.Cecil.TypeReference type)
            {
                this.type = type;
            }

            internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
            {
                return module.ImportReference(this.type);
            }
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    public partial class MethodDef
    {
        public TypeSignature GetReturnType()
        {
            return this.returnType;
        }
    }

    public partial class AssemblyRefBuilder
    {
        /// <summary>The AssemblyRef flags (0x100: retargetable, 0x1: full public key).</summary>
        public int GetFlags()
        {
            return (int) this.Reference.Attributes;
        }

        public void SetFlags(int flags)
        {
            this.Reference.Attributes = (AssemblyAttributes) flags;
        }

        public void SetHash(byte[] hash)
        {
            this.Reference.Hash = hash;
        }
    }

    public partial class PEFile
    {
        /// <summary>
        /// Makes sure a class of another assembly gets a TypeRef row even when no signature names it
        /// (the permission types of security attributes); Cecil adds the row on import.
        /// </summary>
        public void AddTypeRef(ValueTypeBuilder type)
        {
            this.Module.ImportReference(type.Resolve(this.Module));
        }
    }

    /// <summary>Whether the debug symbol writer the output asks for can be used.</summary>
    public static class SymbolWriterCheck
    {
        public static bool IsAvailable()
        {
            try
            {
                return typeof(Mono.Cecil.Mdb.MdbWriterProvider).Assembly != null && typeof(PortablePdbWriterProvider).Assembly != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetErrorMessage()
        {
            return "Mono.Cecil.Mdb/Mono.Cecil.Pdb";
        }
    }

    /// <summary>
    /// The signatures the writer resolved for an earlier file. The Cecil-based writer resolves
    /// per module, so nothing carries over from one file to the next and Clear has nothing to drop.
    /// </summary>
    public static class SignatureCache
    {
        public static void Clear()
        {
        }
    }
}
