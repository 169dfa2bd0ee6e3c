namespace App.Codegen
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Security.Cryptography;
    using BranoMex.Prirara.Output;
    using BranoMex.Prirara.Output.DotNet;
    using BranoMex.Prirara.PERWAPI;
    using BranoMex.Prirara.Project;
    using CoreModel;

    /// <summary>
    /// The back end a ModuleEmitter drives (BackEnd.AssemblyGenerator writes .NET assemblies): the
    /// emitter selects one by name through a CodeGeneratorFactory, hands it the build's
    /// compilation parameters, then Begin, the type and member requests, and Generate.
    /// </summary>
    abstract partial class CodeGenerator
    {
        private static readonly Dictionary<string, CodeGeneratorFactory> factories = new Dictionary<string, CodeGeneratorFactory>(StringComparer.OrdinalIgnoreCase);

        static CodeGenerator()
        {
            RegisterFactory("DotNet", new AssemblyGeneratorFactory());
        }


        public static void RegisterFactory(string name, CodeGeneratorFactory factory)
        {
            factories[name] = factory;
        }

        /// <summary>Returns null when no back end is registered under the name.</summary>
        public static CodeGenerator Create(string name)
        {
            CodeGeneratorFactory factory;
            return factories.TryGetValue(name, out factory) ? factory.NewInstance() : null;
        }

        public ModuleEmitter Emitter { get; set; }
        public ValidatorBase Validator { get; set; }

        public string KeyFile { get; set; }
        public string KeyName { get; set; }
        /// <summary>The strong-name public key blob the output is signed with (null: unsigned).</summary>
        public byte[] KeyPair { get; set; }
        public bool DelaySign { get; set; }
        public ushort[] AssemblyVersion { get; set; }
        /// <summary>The version the project options set; when not all zero it wins over [AssemblyVersion].</summary>
        public ushort[] VersionOverride { get; set; }
        public ushort[] FileVersion { get; set; }
        public string OutputAssemblyName { get; set; } = "";
        public string Culture { get; set; } = "";
        public List<BranoMex.Prirara.Output.AbstractOutput.Resource> ManagedResources { get; set; } = new List<BranoMex.Prirara.Output.AbstractOutput.Resource>();
        public string[] Win32ResourceFiles { get; set; }
        public byte[] IconData { get; set; }
        public DotNetMode Platform { get; set; }
        /// <summary>The metadata version of the referenced framework (the importer's, "MDVer").</summary>
        public NetVersion RuntimeVersion { get; set; } = NetVersion.Version2;
        public DotNetVersion FrameworkVersion { get; set; }
        public IList<CompileReference> References { get; set; } = new List<CompileReference>();
        /// <summary>Resources with a language go to satellite assemblies.</summary>
        public bool GenerateSatellites { get; set; }
        public BackEnd.StrongNameKind StrongName { get; set; }

        /// <summary>The identity of the written assembly, once Generate has computed it.</summary>
        public byte[] OutputPublicKeyToken { get; private set; }
        public byte[] OutputPublicKey { get; private set; }
        public string OutputFileName { get; private set; }

        /// <summary>
        /// Takes the settings the build passes by name; names this back end does not read are
        /// ignored.
        /// </summary>
        public virtual void SetCompilationParameter(string parameterName, object value)
        {
            switch (parameterName)
            {
                case "MDVer":
                    this.RuntimeVersion = (NetVersion)Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case "RuntimeVersion":
                    this.FrameworkVersion = (DotNetVersion)value;
                    break;
                case "RuntimeMode":
                    this.Platform = (DotNetMode)value;
                    break;
                case "IconFile":
                    this.IconData = (byte[])value;
                    break;
                case "UnmanagedResourceFiles":
                    this.Win32ResourceFiles = (string[])value;
                    break;
                case "HasTranslations":
                    this.GenerateSatellites = (bool)value;
                    break;
                case "References":
                    // The build passes the project's references, then (when none of them is
                    // mscorlib) the framework's mscorlib under the same name: both are kept.
                    foreach (CompileReference reference in (IEnumerable<CompileReference>)value)
                    {
                        this.References.Add(reference);
                    }
                    break;
                case "MainAssemblyName":
                    this.OutputAssemblyName = (string)value ?? "";
                    break;
                case "Version":
                    this.VersionOverride = (ushort[])value;
                    break;
                case "FileVersion":
                    this.FileVersion = (ushort[])value;
                    break;
                case "Locale":
                    this.Culture = (string)value ?? "";
                    break;
                case "ManagedResources":
                    this.ManagedResources = new List<BranoMex.Prirara.Output.AbstractOutput.Resource>((IEnumerable<BranoMex.Prirara.Output.AbstractOutput.Resource>)value);
                    break;
                case "AssemblyKeyName":
                    this.KeyName = (string)value;
                    break;
                case "AssemblyKeyFile":
                    this.KeyFile = (string)value;
                    break;
                case "AssemblyDelaySign":
                    this.DelaySign = (bool)value;
                    break;
            }
        }

        /// <summary>Registers the back end's own types (compiler-only attributes) with the validator.</summary>
        public virtual void AddInternalTypes(ValidatorBase validator)
        {
            this.Validator = validator;
        }

        public abstract bool Begin(ModuleEmitter emitter);
        public abstract bool Generate();
        public abstract IResourceWriter NewSourceFile();
        public abstract ITypeBuilder CreateType(string name);
        public abstract ITypeScope GetTypeRef(TypeReference type);
        /// <summary>A reference to a method or field that is not defined in this output.</summary>
        public abstract IReference GetMethodRef(MethodSymbol method);
        public abstract IMemberReference GetFieldRef(MemberDefinition field);
        public abstract ITypeScope CreateTypeLink(string name, ITypeScope type);
        public abstract object CreateReadOnlyBlob(byte[] data);
        public abstract object GetAssembly();
        public abstract object GetModule();
        public abstract bool GenerateAttribute(object owner, object target, AspectDeclaration attribute);
        public abstract bool GenerateAttributes(object owner, object target, AttributeList attributes);
        internal abstract bool AreTypesEqual(TypeReference left, TypeReference right);

        /// <summary>Keeps the identity Generate computed for the output.</summary>
        protected void RegisterAssemblyIdentity(byte[] publicKeyToken, byte[] publicKey, string fileName)
        {
            this.OutputPublicKeyToken = publicKeyToken;
            this.OutputPublicKey = publicKey;
            this.OutputFileName = fileName;
        }

        /// <summary>
        /// Takes the aspects of an element once its plain attributes are written. Aspects act while
        /// the project compiles and are not written into the output, so the base keeps nothing.
        /// </summary>
        protected virtual void FinishAttributes(List<AspectDeclaration> aspects, SourceLocation location)
        {
        }

        /// <summary>A hook before the output file is made (as OnGenerate/OnAfterStart are); false stops the build.</summary>
        protected virtual bool PrepareAssembly(string name)
        {
            return true;
        }

        /// <summary>Releases what one Generate held; the base holds nothing past Generate.</summary>
        protected virtual void Cleanup()
        {
        }

        /// <summary>
        /// True for arrays with more than one dimension or whose elements are themselves arrays.
        /// </summary>
        internal static bool NeedsNestedArray(TypeReference type)
        {
            return type.ArrayDim != 1 || type.SubType.IsArray;
        }

        public static bool IsMono()
        {
            return Type.GetType("Mono.Runtime") != null;
        }

        public static bool HasNonZeroBounds(int[] bounds)
        {
            if (bounds == null)
            {
                return false;
            }
            for (int i = 0; i < bounds.Length; i++)
            {
                if (bounds[i] != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The token of a strong-name public key blob: the last eight bytes of its SHA-1 hash, in
        /// reverse order.
        /// </summary>
        public static byte[] GetPublicKeyToken(byte[] publicKey)
        {
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(publicKey);
            }
            byte[] token = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                token[i] = hash[hash.Length - 1 - i];
            }
            return token;
        }

        /// <summary>
        /// Fills name from a display name such as "Lib, Version=1.0.0.0, Culture=neutral,
        /// PublicKeyToken=..."; a missing version reads as 0.0.0.0 and a missing culture as neutral.
        /// </summary>
        public static void ParseAssemblyName(AssemblyName name, string displayName)
        {
            AssemblyName parsed = new AssemblyName(displayName);
            name.Name = parsed.Name;
            name.Version = parsed.Version ?? new Version(0, 0, 0, 0);
            name.CultureInfo = parsed.CultureInfo ?? CultureInfo.InvariantCulture;
            name.SetPublicKey(parsed.GetPublicKey());
            name.SetPublicKeyToken(parsed.GetPublicKeyToken());
        }
    }

    /// <summary>Makes the back end registered under one name.</summary>
    abstract class CodeGeneratorFactory
    {
        public abstract CodeGenerator NewInstance();
    }
}

namespace BackEnd
{
    /// <summary>
    /// How the output is strong-named; under Full, the "assigned" test is written as
    /// ldnull/ceq/0/ceq instead of ldnull/cgt.un.
    /// </summary>
    public enum StrongNameKind
    {
        None,
        Full,
    }
}
