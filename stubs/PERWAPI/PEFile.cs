// Stand-in for the file, assembly, class and method builders of BranoMex.Prirara.PERWAPI, the
// PE-writer library 010's output side is written against (outside code no registry serves).
// Compiled into 010_part, because the library's members take enums 010 declares itself
// (StringKind, the ECMA attribute enums TypeDefFlags, MethodDefFlags, FieldDefFlags, MethodImplFlags
// in BranoMex/Prirara/PERWAPI/MetadataEnums.cs). Only the members 010 calls. The image
// is built and written by Mono.Cecil.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace BranoMex.Prirara.PERWAPI
{
    public enum MachineType
    {
        I386 = 0x014c,
        IA64 = 0x0200,
        AMD64 = 0x8664,
    }

    /// <summary>
    /// CLI header flags (ECMA-335 II.25.3.3.1).
    /// </summary>
    [Flags]
    public enum CorHeaderFlags
    {
        ILOnly = 0x00001,
        Required32Bit = 0x00002,
        StrongNameSigned = 0x00008,
        TrackDebugData = 0x10000,
    }

    /// <summary>
    /// The runtime a PE file targets (the metadata version the importer reads from mscorlib). The
    /// values follow the callers' checks: from Version2 on, security attributes are written in
    /// attribute form; from Version4 on, dynamic types are enabled.
    /// </summary>
    public enum NetVersion
    {
        Version1 = 0,
        Version11 = 1,
        Version2 = 3,
        Version3 = 4,
        Version35 = 5,
        Version4 = 6,
    }

    public enum StrongNameFlags
    {
        None = 0,
        PublicKey = 1,
    }

    [Flags]
    public enum AssemblyAttributeFlags
    {
        None = 0x0000,
        PublicKey = 0x0001,
        Retargetable = 0x0100,
    }

    /// <summary>
    /// A source file named in the symbol file.
    /// </summary>
    public partial class SourceFile
    {
        internal readonly Document Document;

        public SourceFile(string path)
        {
            this.Document = new Document(path);
        }
    }

    /// <summary>
    /// A namespace that source code uses (its identifier and the name it is shown under).
    /// </summary>
    public class Namespace
    {
        public readonly string Name;
        public readonly string DisplayName;

        public Namespace(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
        }
    }

    public class PEHeader
    {
        public int MinorRuntimeVersion = 5;
    }

    /// <summary>
    /// The file being written: one assembly with one module.
    /// </summary>
    public partial class PEFile
    {
        internal readonly ModuleDefinition Module;
        internal readonly List<MethodDef> Methods = new List<MethodDef>();
        private readonly AssemblyBuilder assembly;
        private readonly PEHeader header = new PEHeader();
        private readonly Dictionary<string, ClassDefBuilder> classes = new Dictionary<string, ClassDefBuilder>();
        private bool isDll = true;
        private StringKind subSystem = StringKind.WindowsConsole;
        private Stream output;
        private string symbolFile;
        private bool symbolsAsMdb;

        public string FileName;

        public PEFile(string assemblyName, string fileName)
        {
            AssemblyDefinition definition = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition(assemblyName, new Version(0, 0, 0, 0)), fileName, ModuleKind.Dll);
            this.Module = definition.MainModule;
            this.FileName = fileName;
            this.assembly = new AssemblyBuilder(this, definition);
        }

        public AssemblyBuilder GetThisAssembly()
        {
            return this.assembly;
        }

        public PEHeader GetHeader()
        {
            return this.header;
        }

        /// <summary>
        /// Takes the runtime version string of the metadata root, e.g. "v4.0.30319".
        /// </summary>
        public void SetRuntimeVersion(string version)
        {
            this.Module.RuntimeVersion = version;
            this.Module.Runtime = version.StartsWith("v4", StringComparison.Ordinal) ? TargetRuntime.Net_4_0 : TargetRuntime.Net_2_0;
        }

        public void SetRuntimeVersion(NetVersion version)
        {
            this.SetRuntimeVersion(version >= NetVersion.Version4 ? "v4.0.30319" : version >= NetVersion.Version2 ? "v2.0.50727" : "v1.1.4322");
        }

        public void SetIsDll(bool isDll)
        {
            this.isDll = isDll;
        }

        public void SetSubSystem(StringKind subSystem)
        {
            this.subSystem = subSystem;
        }

        public void SetOutputStream(Stream output)
        {
            this.output = output;
        }

        public void SetMachine(MachineType machine)
        {
            switch (machine)
            {
                case MachineType.AMD64:
                    this.Module.Architecture = TargetArchitecture.AMD64;
                    break;
                case MachineType.IA64:
                    this.Module.Architecture = TargetArchitecture.IA64;
                    break;
                default:
                    this.Module.Architecture = TargetArchitecture.I386;
                    break;
            }
        }

        public void SetCorFlags(CorHeaderFlags flags)
        {
            this.Module.Attributes = (ModuleAttributes) (flags | CorHeaderFlags.ILOnly);
        }

        /// <summary>
        /// Nothing is signed here: the image carries the public key given to the assembly, and
        /// its signature is left to a signing tool.
        /// </summary>
        public void SetStrongNameSize(int size)
        {
        }

        public void SetSymbolFile(string fileName, bool mdb)
        {
            this.symbolFile = fileName;
            this.symbolsAsMdb = mdb;
        }

        public AssemblyRefBuilder AddAssemblyRef(string name)
        {
            AssemblyNameReference reference = new AssemblyNameReference(name, new Version(0, 0, 0, 0));
            this.Module.AssemblyReferences.Add(reference);
            return new AssemblyRefBuilder(reference);
        }

        public ModuleReference AddModuleRef(string name)
        {
            Mono.Cecil.ModuleReference reference = new Mono.Cecil.ModuleReference(name);
            this.Module.ModuleReferences.Add(reference);
            return new ModuleReference(reference);
        }

        public ClassDefBuilder AddClass(TypeDefFlags flags, string nameSpace, string name)
        {
            return this.AddClass(flags, nameSpace, name, null);
        }

        public ClassDefBuilder AddClass(TypeDefFlags flags, string nameSpace, string name, MetaDataItem superType)
        {
            TypeDefinition definition = new TypeDefinition(nameSpace, name, (TypeAttributes) flags);
            if (superType != null)
            {
                definition.BaseType = superType.Resolve(this.Module);
            }
            this.Module.Types.Add(definition);
            ClassDefBuilder result = new ClassDefBuilder(this, definition);
            this.classes[nameSpace + "." + name] = result;
            return result;
        }

        public ClassDefBuilder GetClass(string nameSpace, string name)
        {
            ClassDefBuilder result;
            this.classes.TryGetValue(nameSpace + "." + name, out result);
            return result;
        }

        public void AddResource(string name, byte[] data, bool isPublic)
        {
            this.Module.Resources.Add(new EmbeddedResource(name, isPublic ? ManifestResourceAttributes.Public : ManifestResourceAttributes.Private, data));
        }

        /// <summary>
        /// Completes every method, then writes the image to the output stream (or to FileName when
        /// none was given), with the symbol file when asked for.
        /// </summary>
        public void WritePEFile(bool writeSymbols)
        {
            foreach (MethodDef method in this.Methods)
            {
                method.Complete();
            }
            if (this.isDll)
            {
                this.Module.Kind = ModuleKind.Dll;
            }
            else if (this.subSystem == StringKind.WindowsGui)
            {
                this.Module.Kind = ModuleKind.Windows;
            }
            else
            {
                this.Module.Kind = ModuleKind.Console;
            }
            WriterParameters parameters = new WriterParameters();
            Stream symbols = null;
            if (writeSymbols && this.symbolFile != null)
            {
                parameters.WriteSymbols = true;
                parameters.SymbolWriterProvider = this.symbolsAsMdb ? (ISymbolWriterProvider) new Mono.Cecil.Mdb.MdbWriterProvider() : new PortablePdbWriterProvider();
                if (!this.symbolsAsMdb)
                {
                    symbols = new FileStream(this.symbolFile, FileMode.Create, FileAccess.ReadWrite);
                    parameters.SymbolStream = symbols;
                }
            }
            try
            {
                if (this.output != null)
                {
                    this.Module.Write(this.output, parameters);
                    this.output.Flush();
                }
                else
                {
                    this.Module.Write(this.FileName, parameters);
                }
            }
            finally
            {
                if (symbols != null)
                {
                    symbols.Dispose();
                }
            }
        }
    }

    public class AssemblyBuilder : MetaDataElement
    {
        private readonly PEFile file;
        internal readonly AssemblyDefinition Definition;

        internal AssemblyBuilder(PEFile file, AssemblyDefinition definition)
        {
            this.file = file;
            this.Definition = definition;
        }

        public string FileName
        {
            get { return this.file.FileName; }
        }

        public string GetName()
        {
            return this.Definition.Name.Name;
        }

        public override uint GetToken()
        {
            return this.Definition.MetadataToken.ToUInt32();
        }

        internal override ICustomAttributeProvider AttributeOwner
        {
            get { return this.Definition; }
        }

        internal override ModuleDefinition OwnerModule
        {
            get { return this.Definition.MainModule; }
        }

        public void AddSecurity(ConstantKind action, byte[] blob)
        {
            MetaDataElement.AddSecurity(this.Definition, action, blob);
        }

        public void AddAssemblyFlags(AssemblyAttributeFlags flags)
        {
            this.Definition.Name.Attributes |= (AssemblyAttributes) flags;
        }

        /// <summary>
        /// A public key is recorded only with StrongNameFlags.PublicKey.
        /// </summary>
        public void SetVersionInfo(ushort major, ushort minor, ushort build, ushort revision, byte[] key, StrongNameFlags flags, string culture)
        {
            this.Definition.Name.Version = new Version(major, minor, build, revision);
            this.Definition.Name.PublicKey = flags == StrongNameFlags.PublicKey ? key : null;
            this.Definition.Name.Culture = culture ?? "";
        }
    }

    public partial class AssemblyRefBuilder
    {
        internal readonly AssemblyNameReference Reference;
        private readonly Dictionary<string, ValueTypeBuilder> classes = new Dictionary<string, ValueTypeBuilder>();

        internal AssemblyRefBuilder(AssemblyNameReference reference)
        {
            this.Reference = reference;
        }

        public void SetVersion(int major, int minor, int build, int revision)
        {
            this.Reference.Version = new Version(major, minor, build, revision);
        }

        public void SetCulture(string culture)
        {
            this.Reference.Culture = culture;
        }

        public void SetPublicKey(byte[] key)
        {
            this.Reference.PublicKey = key;
        }

        public void SetPublicKeyToken(byte[] token)
        {
            this.Reference.PublicKeyToken = token;
        }

        public ValueTypeBuilder AddClass(string nameSpace, string name)
        {
            ValueTypeBuilder result = new ValueTypeBuilder(this.Reference, null, nameSpace, name);
            this.classes[nameSpace + "." + name] = result;
            return result;
        }

        public ValueTypeBuilder AddValueClass(string nameSpace, string name)
        {
            ValueTypeBuilder result = this.AddClass(nameSpace, name);
            result.MakeValueClass();
            return result;
        }

        public ValueTypeBuilder GetClass(string nameSpace, string name)
        {
            ValueTypeBuilder result;
            this.classes.TryGetValue(nameSpace + "." + name, out result);
            return result;
        }
    }

    /// <summary>
    /// A module (native DLL) that P/Invoke methods import from.
    /// </summary>
    public class ModuleReference
    {
        internal readonly Mono.Cecil.ModuleReference Reference;

        internal ModuleReference(Mono.Cecil.ModuleReference reference)
        {
            this.Reference = reference;
        }

        public string Name
        {
            get { return this.Reference.Name; }
        }
    }

    /// <summary>
    /// A class of another assembly (or nested in one).
    /// </summary>
    public partial class ValueTypeBuilder : MetaDataItem
    {
        private readonly IMetadataScope scope;
        private readonly ValueTypeBuilder enclosing;
        private readonly Dictionary<ModuleDefinition, Mono.Cecil.TypeReference> resolved = new Dictionary<ModuleDefinition, Mono.Cecil.TypeReference>();
        private bool isValueType;

        internal ValueTypeBuilder(IMetadataScope scope, ValueTypeBuilder enclosing, string nameSpace, string name)
            : base(nameSpace, name)
        {
            this.scope = scope;
            this.enclosing = enclosing;
        }

        public ValueTypeBuilder AddNestedClass(string name)
        {
            return new NestedClassRef(this.scope, this, name);
        }

        public void MakeValueClass()
        {
            this.isValueType = true;
            foreach (Mono.Cecil.TypeReference reference in this.resolved.Values)
            {
                reference.IsValueType = true;
            }
        }

        internal override Mono.Cecil.TypeReference Resolve(ModuleDefinition module)
        {
            Mono.Cecil.TypeReference result;
            if (!this.resolved.TryGetValue(module, out result))
            {
                // a typed reference (a with item's over a record) is its own element type in a signature
                result = this.NameSpace == "System" && this.Name == "TypedReference" && this.enclosing == null ? module.TypeSystem.TypedReference
                    : new Mono.Cecil.TypeReference(this.NameSpace, this.Name, module, this.scope, this.isValueType);
                if (this.enclosing != null)
                {
                    result.DeclaringType = this.enclosing.Resolve(module);
                }
                this.resolved[module] = result;
            }
            return result;
        }
    }

    /// <summary>
    /// A class defined in the file being written.
    /// </summary>
    public partial class ClassDefBuilder : ClassDef
    {
        /// <summary>
        /// The type attribute bit for declarative security (ECMA-335 II.23.1.15).
        /// </summary>
        public const int HasSecurity = 0x40000;

        private readonly PEFile file;
        private readonly Dictionary<string, ClassDefBuilder> nested = new Dictionary<string, ClassDefBuilder>();

        internal ClassDefBuilder(PEFile file, TypeDefinition definition)
            : base(definition)
        {
            this.file = file;
        }

        public ClassDefBuilder AddNestedClass(TypeDefFlags flags, string name, MetaDataItem superType)
        {
            TypeDefinition definition = new TypeDefinition("", name, (TypeAttributes) flags);
            if (superType != null)
            {
                definition.BaseType = superType.Resolve(this.file.Module);
            }
            this.Definition.NestedTypes.Add(definition);
            ClassDefBuilder result = new TypeSpecification(this.file, definition, this);
            this.nested[name] = result;
            return result;
        }

        public ClassDefBuilder GetNestedClass(string name)
        {
            ClassDefBuilder result;
            this.nested.TryGetValue(name, out result);
            return result;
        }

        public void AddSecurity(ConstantKind action, byte[] blob)
        {
            MetaDataElement.AddSecurity(this.Definition, action, blob);
        }

        public TypeDefFlags GetFlags()
        {
            return (TypeDefFlags) this.Definition.Attributes;
        }

        public void SetFlags(TypeDefFlags flags)
        {
            this.Definition.Attributes = (TypeAttributes) flags;
        }

        public void AddFlags(TypeDefFlags flags)
        {
            this.Definition.Attributes |= (TypeAttributes) flags;
        }

        public void MakeValueClass()
        {
            ModuleDefinition module = this.file.Module;
            this.Definition.BaseType = new Mono.Cecil.TypeReference("System", "ValueType", module, module.TypeSystem.CoreLibrary);
        }

        public void SetLayout(int packing, int size)
        {
            this.Definition.PackingSize = (short) packing;
            this.Definition.ClassSize = size;
        }

        public MethodDef AddMethod(MethodDefFlags flags, MethodImplFlags implFlags, string name, TypeSignature returnType, ParameterTypeBuilder[] parameters, bool isVarArg)
        {
            MethodDefinition definition = new MethodDefinition(name, (MethodAttributes) flags, this.file.Module.TypeSystem.Void);
            definition.ImplAttributes = (MethodImplAttributes) implFlags;
            if (isVarArg)
            {
                definition.CallingConvention = MethodCallingConvention.VarArg;
            }
            this.Definition.Methods.Add(definition);
            MethodDef result = new MethodDef(this.file, this, definition);
            result.SetReturnType(returnType);
            Param[] list = new Param[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                list[i] = new Param(parameters[i].Name, parameters[i].Type);
                list[i].Source = parameters[i];
            }
            result.SetParams(list, true);
            return result;
        }

        public FieldDefBuilder AddField(string name, TypeSignature type)
        {
            return this.AddField(0, name, type);
        }

        public FieldDefBuilder AddField(FieldDefFlags flags, string name, TypeSignature type)
        {
            FieldDefinition definition = new FieldDefinition(name, (FieldAttributes) flags, type.Resolve(this.file.Module));
            this.Definition.Fields.Add(definition);
            FieldDefBuilder result = new FieldDefBuilder(definition);
            this.Fields.Add(result);
            return result;
        }
    }

    /// <summary>
    /// Initial data of a field, as bytes.
    /// </summary>
    public class ByteArrayInitializer
    {
        internal readonly byte[] Data;

        public ByteArrayInitializer(byte[] data)
        {
            this.Data = data;
        }
    }

    public partial class FieldDefBuilder : FieldDef
    {
        internal FieldDefBuilder(FieldDefinition definition)
            : base(definition)
        {
        }

        public void AddFieldFlags(FieldDefFlags flags)
        {
            this.Definition.Attributes |= (FieldAttributes) flags;
        }

        public void SetMarshalInfo(SafeArrayMarshalSpec spec)
        {
            this.Definition.MarshalInfo = spec.ToMarshalInfo(this.Definition.Module);
            this.Definition.Attributes |= FieldAttributes.HasFieldMarshal;
        }

        public void SetFieldFlags(FieldDefFlags flags)
        {
            this.Definition.Attributes = (FieldAttributes) flags;
        }

        /// <summary>
        /// The field's initial data, stored in the image at the field's RVA.
        /// </summary>
        public void AddDataValue(ByteArrayInitializer value)
        {
            this.Definition.InitialValue = value.Data;
        }

        public void SetOffset(uint offset)
        {
            this.Definition.Offset = (int) offset;
        }
    }

    /// <summary>
    /// A method defined in the file being written. Its signature, locals and code are kept here
    /// and written into the Cecil method by Complete (or when the file is written).
    /// </summary>
    public partial class MethodDef : AttributeConstructorRef
    {
        /// <summary>
        /// The method attribute bit for declarative security (ECMA-335 II.23.1.10).
        /// </summary>
        public const int HasSecurity = 0x4000;

        private readonly PEFile file;
        private readonly ClassDefBuilder owner;
        internal readonly MethodDefinition Definition;
        private TypeSignature returnType = PrimitiveType.Void;
        private Param[] parameters = new Param[0];
        private ParameterTypeBuilder[] locals = new ParameterTypeBuilder[0];
        private CilWriter code;
        private bool completed;
        private SourceFile document;
        private readonly List<Namespace> namespaces = new List<Namespace>();

        internal MethodDef(PEFile file, ClassDefBuilder owner, MethodDefinition definition)
        {
            this.file = file;
            this.owner = owner;
            this.Definition = definition;
            file.Methods.Add(this);
        }

        public string Name
        {
            get { return this.Definition.Name; }
            set { this.Definition.Name = value; }
        }

        public override string MemberName
        {
            get { return this.Definition.Name; }
        }

        public override MetaDataElement GetParent()
        {
            return this.owner;
        }

        public MethodDefFlags GetAttributes()
        {
            return (MethodDefFlags) this.Definition.Attributes;
        }

        public void SetAttributes(MethodDefFlags attributes)
        {
            this.Definition.Attributes = (MethodAttributes) attributes;
        }

        public void AddSecurity(ConstantKind action, byte[] blob)
        {
            MetaDataElement.AddSecurity(this.Definition, action, blob);
        }

        /// <summary>
        /// Makes the method a P/Invoke import of entryPoint from module.
        /// </summary>
        public void AddPInvokeInfo(ModuleReference module, string entryPoint, ImportFlags flags)
        {
            this.Definition.IsPInvokeImpl = true;
            this.Definition.PInvokeInfo = new PInvokeInfo((PInvokeAttributes) flags, entryPoint, module.Reference);
        }

        public void AddMethodFlags(MethodDefFlags flags)
        {
            this.Definition.Attributes |= (MethodAttributes) flags;
        }

        public MethodImplFlags GetImplFlags()
        {
            return (MethodImplFlags) this.Definition.ImplAttributes;
        }

        public void SetImplFlags(MethodImplFlags flags)
        {
            this.Definition.ImplAttributes = (MethodImplAttributes) flags;
        }

        public void AddImplFlags(MethodImplFlags flags)
        {
            this.Definition.ImplAttributes |= (MethodImplAttributes) flags;
        }

        public GenericParam AddGenericParam(string name)
        {
            GenericParameter parameter = new GenericParameter(name, this.Definition);
            this.Definition.GenericParameters.Add(parameter);
            return new GenericParam(parameter);
        }

        public void SetReturnType(TypeSignature type)
        {
            this.returnType = type;
        }

        /// <summary>
        /// The parameters' names and types are read when the method is completed, so they may be
        /// filled in after this call.
        /// </summary>
        public void SetParams(Param[] parameters, bool replace)
        {
            this.parameters = replace ? parameters : Concat(this.parameters, parameters);
        }

        private static Param[] Concat(Param[] first, Param[] second)
        {
            Param[] result = new Param[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        public void AddLocals(ParameterTypeBuilder[] locals)
        {
            this.locals = locals;
        }

        public object GetCode()
        {
            return this.code;
        }

        public void CreateCode()
        {
            this.code = new CilWriter();
        }

        public CilWriter CreateInstructions()
        {
            if (this.code == null)
            {
                this.CreateCode();
            }
            return this.code;
        }

        /// <summary>
        /// The source file the method's lines belong to, unless a line names its own.
        /// </summary>
        public void SetDocument(SourceFile document)
        {
            this.document = document;
        }

        /// <summary>
        /// Records a namespace the method's source uses, for the debugger's name lookup.
        /// </summary>
        public void AddMetaData(Namespace usedNamespace)
        {
            this.namespaces.Add(usedNamespace);
        }

        public void SetMaxStack(int maxStack)
        {
            this.Definition.Body.MaxStackSize = maxStack;
        }

        /// <summary>
        /// Writes signature, locals and code into the Cecil method. Later calls do nothing.
        /// </summary>
        public void Complete()
        {
            if (this.completed)
            {
                return;
            }
            this.completed = true;
            ModuleDefinition module = this.file.Module;
            this.Definition.HasThis = !this.Definition.IsStatic;
            this.Definition.ReturnType = this.returnType.Resolve(module);
            this.Definition.Parameters.Clear();
            foreach (Param parameter in this.parameters)
            {
                ParameterDefinition definition = new ParameterDefinition(parameter.Name, ParameterAttributes.None, parameter.Type.Resolve(module));
                this.Definition.Parameters.Add(definition);
                if (parameter.Source != null)
                {
                    parameter.Source.WriteTo(definition, module);
                }
            }
            if (this.code == null)
            {
                return;
            }
            MethodBody body = this.Definition.Body;
            body.Variables.Clear();
            foreach (ParameterTypeBuilder local in this.locals)
            {
                Mono.Cecil.TypeReference type = local.Type.Resolve(module);
                body.Variables.Add(new VariableDefinition((local.Flags & LocalFlags.Pinned) != 0 ? new PinnedType(type) : type));
            }
            body.InitLocals = body.Variables.Count > 0;
            this.code.WriteTo(this.Definition, module, this.document == null ? null : this.document.Document);
            body.OptimizeMacros();
            if (this.namespaces.Count > 0 && body.Instructions.Count > 0)
            {
                ScopeDebugInformation scope = this.Definition.DebugInformation.Scope ?? new ScopeDebugInformation(body.Instructions[0], null);
                this.Definition.DebugInformation.Scope = scope;
                scope.Import = new ImportDebugInformation();
                foreach (Namespace usedNamespace in this.namespaces)
                {
                    ImportTarget target = new ImportTarget(ImportTargetKind.ImportNamespace);
                    target.Namespace = usedNamespace.Name;
                    scope.Import.Targets.Add(target);
                }
            }
        }

        internal override MethodReference Resolve(ModuleDefinition module)
        {
            return module == this.Definition.Module ? this.Definition : module.ImportReference(this.Definition);
        }

        public override uint GetToken()
        {
            return this.Definition.MetadataToken.ToUInt32();
        }

        internal override ICustomAttributeProvider AttributeOwner
        {
            get { return this.Definition; }
        }

        internal override ModuleDefinition OwnerModule
        {
            get { return this.Definition.Module; }
        }
    }
}
