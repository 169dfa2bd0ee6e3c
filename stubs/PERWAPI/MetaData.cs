// Stand-in for what the PE-writer library BranoMex.Prirara.PERWAPI gives an unmanaged symbol
// writer: the metadata interfaces the writer is handed (IMetaDataEmit, IMetaDataImport: the
// queries 010's MetaDataEmitter answers), the written file's metadata looked up by token, and the
// kinds of element those answers tell apart (nested class references and definitions, arrays,
// generic parameters). Compiled into 010_part. Tokens are Cecil's, final once the file is written.
using System.Collections.Generic;

namespace BranoMex.Prirara.PERWAPI
{
    /// <summary>
    /// The metadata emitter a symbol writer is handed with the file; the writer reads names
    /// through its IMetaDataImport side.
    /// </summary>
    public interface IMetaDataEmit
    {
    }

    /// <summary>
    /// The queries a symbol writer makes about the file: a type's name (a generic parameter's
    /// owner), a method's name and class, a nested type's enclosing type. Buffers are native
    /// UTF-16 buffers of the writer.
    /// </summary>
    public interface IMetaDataImport
    {
        uint GetTypeDefProps(uint token, nint nameBuffer, uint bufferLength, out uint nameLength, ref uint flags);

        uint GetMethodProps(uint token, out uint parentToken, nint nameBuffer, uint bufferLength, out uint nameLength, nint attributes, nint signature, nint signatureLength, nint codeRva);

        uint GetTokenFromTypeSpec(uint token);
    }

    /// <summary>The written file's definitions (classes with their nested classes and fields, methods) by token.</summary>
    public sealed class MetaData
    {
        private readonly PEFile file;

        internal MetaData(PEFile file)
        {
            this.file = file;
        }

        /// <summary>The class, field or method with the token; null for a token of none of them.</summary>
        public MetaDataElement GetItem(uint token)
        {
            foreach (ClassDefBuilder type in this.file.DefinedClasses)
            {
                MetaDataElement result = Find(type, token);
                if (result != null)
                    return result;
            }
            foreach (MethodDef method in this.file.Methods)
            {
                if (method.GetToken() == token)
                    return method;
            }
            return null;
        }

        private static MetaDataElement Find(ClassDefBuilder type, uint token)
        {
            if (type.GetToken() == token)
                return type;
            foreach (FieldDef field in type.GetFields())
            {
                if (field.GetToken() == token)
                    return field;
            }
            foreach (ClassDefBuilder nested in type.NestedClasses)
            {
                MetaDataElement result = Find(nested, token);
                if (result != null)
                    return result;
            }
            return null;
        }
    }

    public partial class PEFile
    {
        /// <summary>The file's metadata, by token.</summary>
        public MetaData MetaData
        {
            get { return new MetaData(this); }
        }

        internal IEnumerable<ClassDefBuilder> DefinedClasses
        {
            get { return this.classes.Values; }
        }
    }

    public partial class ClassDefBuilder
    {
        internal IEnumerable<ClassDefBuilder> NestedClasses
        {
            get { return this.nested.Values; }
        }
    }

    /// <summary>A class of another assembly nested in one (ValueTypeBuilder.AddNestedClass).</summary>
    public class NestedClassRef : ValueTypeBuilder
    {
        private readonly ValueTypeBuilder enclosingType;

        internal NestedClassRef(Mono.Cecil.IMetadataScope scope, ValueTypeBuilder enclosing, string name)
            : base(scope, enclosing, "", name)
        {
            this.enclosingType = enclosing;
        }

        public MetaDataItem GetEnclosingType()
        {
            return this.enclosingType;
        }
    }

    /// <summary>A class defined in the file nested in another (ClassDefBuilder.AddNestedClass).</summary>
    public class TypeSpecification : ClassDefBuilder
    {
        private readonly ClassDefBuilder enclosingType;

        internal TypeSpecification(PEFile file, Mono.Cecil.TypeDefinition definition, ClassDefBuilder enclosing)
            : base(file, definition)
        {
            this.enclosingType = enclosing;
        }

        public MetaDataItem GetEnclosingType()
        {
            return this.enclosingType;
        }
    }

    /// <summary>An array type, as the symbol writer's queries see it: named after its element type.</summary>
    public interface ArrayBaseType
    {
        TypeSignature GetElementType();
    }

    /// <summary>A generic parameter, as the symbol writer's queries see it: its place and the class that declares it.</summary>
    public interface GenericParamType
    {
        int GetIndex();

        /// <summary>The class declaring the parameter; null for a method's parameter.</summary>
        MetaDataItem Owner { get; }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    public partial class VectorSignature : BranoMex.Prirara.PERWAPI.ArrayBaseType
    {
        public TypeSignature GetElementType()
        {
            return this.element;
        }
    }

    public partial class BoundArraySignature : BranoMex.Prirara.PERWAPI.ArrayBaseType
    {
        public TypeSignature GetElementType()
        {
            return this.element;
        }
    }

    public partial class GenericParam : BranoMex.Prirara.PERWAPI.GenericParamType
    {
        /// <summary>Set by ClassDefBuilder.AddGenericParam.</summary>
        internal BranoMex.Prirara.PERWAPI.MetaDataItem OwnerItem;

        public int GetIndex()
        {
            return this.Parameter.Position;
        }

        public BranoMex.Prirara.PERWAPI.MetaDataItem Owner
        {
            get { return this.OwnerItem; }
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    public partial class MethodDef
    {
        /// <summary>Makes the method the written executable's entry point.</summary>
        public void DeclareEntryPoint()
        {
            this.file.Module.EntryPoint = this.Definition;
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    public partial class PropertyDefBuilder
    {
        /// <summary>The property's type and its get and set methods (either may be null).</summary>
        public void SetAccessors(TypeSignature type, MethodDef getter, MethodDef setter)
        {
            this.Definition.PropertyType = type.Resolve(this.Definition.DeclaringType.Module);
            this.Definition.GetMethod = getter == null ? null : getter.Definition;
            this.Definition.SetMethod = setter == null ? null : setter.Definition;
        }
    }

    public partial class EventDefBuilder
    {
        /// <summary>The event's delegate type and its add, remove and raise methods (raise may be null).</summary>
        public void SetAccessors(TypeSignature type, MethodDef adder, MethodDef remover, MethodDef raiser)
        {
            this.Definition.EventType = type.Resolve(this.Definition.DeclaringType.Module);
            this.Definition.AddMethod = adder == null ? null : adder.Definition;
            this.Definition.RemoveMethod = remover == null ? null : remover.Definition;
            this.Definition.InvokeMethod = raiser == null ? null : raiser.Definition;
        }
    }
}

namespace BranoMex.Prirara.PERWAPI
{
    public partial class GenericParam
    {
        /// <summary>A type the argument must derive from or implement.</summary>
        public void AddConstraint(TypeSignature type)
        {
            if (type != null)
                this.Parameter.Constraints.Add(new Mono.Cecil.GenericParameterConstraint(type.Resolve(this.Parameter.Module)));
        }

        /// <summary>The class, value-type and new() constraints.</summary>
        public void SetKindConstraints(bool referenceType, bool valueType, bool defaultConstructor)
        {
            this.Parameter.HasReferenceTypeConstraint = referenceType;
            this.Parameter.HasNotNullableValueTypeConstraint = valueType;
            this.Parameter.HasDefaultConstructorConstraint = defaultConstructor || valueType;
        }
    }
}
