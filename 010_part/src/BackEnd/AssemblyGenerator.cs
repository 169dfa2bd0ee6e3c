/*
 * Turns the compiler's checked model into a .NET PE image, with an optional symbol file and
 * per-language satellite resource assemblies. Begin stores the emitter and validator and calls
 * Start, which opens the output stream, creates the PE file, sets up symbols, and adds assembly
 * references and neutral resources; every method that uses peFile needs Start to have run first.
 * While code is generated, GetTypeRef and ResolveType turn model types into metadata signatures
 * and cache each result in the type's Payload, and GenerateAttributes turns well-known attributes
 * into flags, layout, marshalling, P/Invoke, export and security rows while storing assembly info
 * strings for later. Generate then loads the signing key, sets machine and header flags, builds
 * Win32 resources from the stored strings, writes and signs the image and its satellites, and
 * deletes the output when Emitter.HasErrors is set. That flag is shared by every step, and once it
 * is true WriteOutput writes nothing.
 */
namespace BackEnd
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Text;
    using CoreModel;
    using Metadata;
    using ModifiedType = CoreModel.ModifiedType;
    using StrongNameKeys = Compiler.StrongNameKeys;
    using App.Codegen;
    using BranoMex.Prirara.PERWAPI;
    using BranoMex.Prirara.Project;

    internal partial class AssemblyGenerator : CodeGenerator, IDisposable
    {
        /// <summary>
        /// Decided in Start from debugMdb on Mono or debugPdb elsewhere, and cleared there again
        /// when no symbol writer can be used. GenerateAttributes reads it to decide on an automatic
        /// Debuggable attribute, and WriteOutput passes it to WritePEFile.
        /// </summary>
        internal bool emitSymbols;
        /// <summary>
        /// Set by AddAssemblyReferences when any reference lacks a key, a token or a version.
        /// Generate turns it into an UnsignedReference error, but only when the output itself gets
        /// a key pair.
        /// </summary>
        private bool hasUnsignedReferences;
        /// <summary>
        /// Chosen in Generate from whether a key pair was loaded, then reused for every satellite
        /// so that they carry the same strong-name setting as the main assembly.
        /// </summary>
        private StrongNameFlags strongNameFlags;
        /// <summary>
        /// Opened by Start with FileMode.Create and handed to the PE file. WriteOutput closes it
        /// and sets it to null before signing; Generate's finally block and Dispose close it if it
        /// is still open.
        /// </summary>
        private FileStream outputStream;
        /// <summary>
        /// Created in Start and null before Begin, so type resolution, class creation and resource
        /// methods all depend on Begin having succeeded.
        /// </summary>
        protected internal PEFile peFile;
        /// <summary>
        /// The assembly row of peFile, fetched in Start. Generate sets its version and key on it,
        /// and WriteSatelliteAssemblies uses its name to build satellite file names.
        /// </summary>
        private AssemblyBuilder assemblyDef;
        /// <summary>
        /// Created or found on first use by GetPrivateImplementationClass. It owns the sized value
        /// types and the RVA blob fields.
        /// </summary>
        private ClassDefBuilder privateImplementationClass;
        /// <summary>
        /// Created on first use by GetPublicImplementationClass. It owns the range, array and
        /// future marker classes.
        /// </summary>
        private ClassDefBuilder publicImplementationClass;
        /// <summary>
        /// Created and registered in AddInternalTypes. ProcessCompilerAttribute compares attribute
        /// types to it by reference, and its ErrorReported flag is shared by all export checks in
        /// one compilation.
        /// </summary>
        private ExportAttributeType exportAttributeType;
        /// <summary>
        /// Stays null until the first export is accepted, so a module with no exports gets no
        /// export table.
        /// </summary>
        private ModuleRefTable exportTable;
        /// <summary>
        /// Cache for GetIsVolatileType; null means not yet resolved or not found.
        /// </summary>
        private MetaDataItem isVolatileType;
        /// <summary>
        /// Maps each reference name to the assembly ref row built for it in AddAssemblyReferences.
        /// The default branch of GetTypeRef looks types up here by their Module string.
        /// </summary>
        private Hashtable assemblyRefs;
        /// <summary>
        /// This field and the six after it are filled only from assembly-level attributes in
        /// GenerateAttributes. AddWin32Resources reads them, and a null value leaves that string
        /// out of the version resource.
        /// </summary>
        private string title;
        private string company;
        private string description;
        private string copyright;
        private string trademark;
        private string product;
        /// <summary>
        /// Raw text of the file-version attribute. AddWin32Resources parses it only when no
        /// explicit FileVersion is set.
        /// </summary>
        private string fileVersionText;
        /// <summary>
        /// Reads and writes the same field as the "DebugPDB" compilation parameter. Start reads it,
        /// so changes after Begin have no effect on the current module.
        /// </summary>
        public bool DebugPdb
        {
            get
            {
                return this.debugPdb;
            }
            set
            {
                this.debugPdb = value;
            }
        }
        /// <summary>
        /// Reads and writes the same field as the "DebugMDB" compilation parameter. Start uses it
        /// on Mono, and it is also passed to SetSymbolFile.
        /// </summary>
        public bool DebugMdb
        {
            get
            {
                return this.debugMdb;
            }
            set
            {
                this.debugMdb = value;
            }
        }
        /// <summary>
        /// The Namespace object is created once and stored in the build info payload, so later
        /// calls return the same instance.
        /// </summary>
        internal static Namespace GetNamespace(Core.IBuildInfo info)
        {
            // A null info yields null without creating anything.
            if (info == null)
            {
                return null;
            }
            // A payload of any other type is replaced by the new Namespace below, so that object
            // is lost from the info.
            if (info.Payload is Namespace)
            {
                return (Namespace) info.Payload;
            }
            Namespace result = new Namespace(info.Identifier, info.DisplayName);
            info.Payload = result;
            return result;
        }
        /// <summary>
        /// Returns the sealed "&lt;PrivateImplementationDetails&gt;" class in the global namespace.
        /// It looks for an existing class first and adds one with an Object base only when none
        /// exists, then caches it for later calls.
        /// </summary>
        internal ClassDefBuilder GetPrivateImplementationClass()
        {
            if (this.privateImplementationClass == null)
            {
                // An existing <PrivateImplementationDetails> class is reused, so helpers added
                // from different places share one type.
                this.privateImplementationClass = (this.peFile.GetClass("", "<PrivateImplementationDetails>") as ClassDefBuilder);
                if (this.privateImplementationClass == null)
                {
                    // The base type is the resolved Object definition without fallback, so a null
                    // resolution leaves the class without a base type.
                    this.privateImplementationClass = this.peFile.AddClass(TypeDefFlags.Sealed, "", "<PrivateImplementationDetails>", this.ResolveType(this.Validator.FObjectTypeDef, false) as MetaDataItem);
                }
            }
            return this.privateImplementationClass;
        }
        /// <summary>
        /// Returns a value type of exactly size bytes, used as the field type of read-only blobs.
        /// Repeat calls with the same size return the cached nested class instead of adding
        /// another.
        /// </summary>
        internal ClassDefBuilder GetSizedValueType(int size)
        {
            // There is one explicit-layout value type per byte size, cached as a nested class. For
            // example, size 16 gives "$vt$s16" with packing 1 and size 16.
            string name = "$vt$s" + size.ToString(NumberFormatInfo.InvariantInfo);
            ClassDefBuilder owner = this.GetPrivateImplementationClass();
            // A hit here means an earlier call with the same size already built the type, so no
            // duplicate nested class is added.
            ClassDefBuilder result = owner.GetNestedClass(name);
            if (result != null)
            {
                return result;
            }
            result = owner.AddNestedClass(TypeDefFlags.NestedAssembly | TypeDefFlags.ExplicitLayout | TypeDefFlags.Sealed, name, this.ResolveType(this.Validator.FValueTypeDef, false) as MetaDataItem);
            // The class is turned into a value class before SetLayout gives it packing 1 and the
            // requested size.
            result.MakeValueClass();
            result.SetLayout(1, size);
            return result;
        }
        /// <summary>
        /// Unlike the private class, no existing class is looked up first, so this generator adds
        /// one "&lt;PublicImplementationDetails&gt;" class on its first call and reuses it
        /// afterwards.
        /// </summary>
        internal ClassDefBuilder GetPublicImplementationClass()
        {
            if (this.publicImplementationClass == null)
            {
                this.publicImplementationClass = this.peFile.AddClass(TypeDefFlags.Abstract | TypeDefFlags.Sealed, "", "<PublicImplementationDetails>", this.ResolveType(this.Validator.FObjectTypeDef, false) as MetaDataItem);
            }
            return this.publicImplementationClass;
        }
        /// <summary>
        /// Builds the marker-class name for an array shape and returns the shared marker. Null
        /// bound arrays leave their section empty, so rank 1 with no bounds gives "array$1$$$".
        /// </summary>
        internal ClassDefBuilder GetArrayMarkerClass(uint rank, int[] lowBounds, int[] highBounds)
        {
            // The marker name encodes rank and bounds. For example, rank 2 with low {0,1} and high
            // {9,5} gives "array$2$0,1$9,5$". Equal shapes share one marker class.
            StringBuilder builder = new StringBuilder(0x40);
            // Rank comes first, so shapes with equal bounds but different ranks get different
            // names.
            builder.Append("array$");
            builder.Append(rank);
            builder.Append('$');
            if (lowBounds != null)
            {
                int low;
                for (low = 0; low < lowBounds.Length; low++)
                {
                    if (low != 0)
                    {
                        builder.Append(',');
                    }
                    builder.Append(lowBounds[low]);
                }
            }
            builder.Append('$');
            if (highBounds != null)
            {
                int high;
                for (high = 0; high < highBounds.Length; high++)
                {
                    if (high != 0)
                    {
                        builder.Append(',');
                    }
                    builder.Append(highBounds[high]);
                }
            }
            builder.Append('$');
            // Array markers always go to the public implementation class.
            return this.GetMarkerClass(builder.ToString(), true);
        }
        /// <summary>
        /// Returns the marker class that records an integer subrange. GetTypeRef attaches it as an
        /// optional modifier on the base type.
        /// </summary>
        internal ClassDefBuilder GetRangeMarkerClass(long low, long high)
        {
            StringBuilder builder = new StringBuilder(0x40);
            // For example, low -5 and high 10 give "range$-5$10$". One marker class is shared by
            // every type with that range.
            builder.Append("range$");
            builder.Append(low);
            builder.Append('$');
            builder.Append(high);
            builder.Append('$');
            return this.GetMarkerClass(builder.ToString(), true);
        }
        /// <summary>
        /// Finds or creates a marker class by exact name under the public or private implementation
        /// class. Every caller in this class passes true, so the markers sit under
        /// "&lt;PublicImplementationDetails&gt;".
        /// </summary>
        private ClassDefBuilder GetMarkerClass(string name, bool isPublic)
        {
            // Markers are looked up by name before being added, so each name yields exactly one
            // nested class.
            ClassDefBuilder owner = isPublic ? this.GetPublicImplementationClass() : this.GetPrivateImplementationClass();
            ClassDefBuilder result = owner.GetNestedClass(name);
            if (result != null)
            {
                return result;
            }
            // Markers are abstract sealed classes with an Object base and no members; they carry
            // information only through their names.
            result = owner.AddNestedClass(TypeDefFlags.NestedPublic | TypeDefFlags.Abstract | TypeDefFlags.Sealed, name, this.ResolveType(this.Validator.FObjectTypeDef, false) as MetaDataItem);
            return result;
        }
        /// <summary>
        /// Looks up the model type through Emitter.GetTypeRef, which may call back into GetTypeRef
        /// here, and then converts that handle with the static overload.
        /// </summary>
        internal TypeSignature ResolveType(TypeReference type, bool useFallback)
        {
            return ResolveType(this.Emitter.GetTypeRef(type), useFallback);
        }
        /// <summary>
        /// Returns the definition for types declared in this module. For referenced types, it
        /// returns the reference signature, or a primitive when the fallback applies.
        /// </summary>
        internal static TypeSignature ResolveType(ITypeScope type, bool useFallback)
        {
            // A TypeReferenceHandle wraps a signature built by GetTypeRef, and a
            // TypeDefinitionHandle wraps a class defined in this module.
            TypeReferenceHandle reference = type as TypeReferenceHandle;
            if (reference == null)
            {
                TypeDefinitionHandle definition = type as TypeDefinitionHandle;
                if (definition != null)
                {
                    return definition.Definition;
                }
                if (useFallback)
                {
                    return PrimitiveType.Object;
                }
                // Anything else, including a null handle from an unresolved type, gives null when
                // useFallback is off.
                return null;
            }
            // With useFallback set, known primitive type codes map to builtin signatures instead
            // of type references. Unresolved definitions become Object.
            if (useFallback && reference.Symbol != null)
            {
                // For example, a reference whose symbol has type code 7 yields PrimitiveType.Int32
                // instead of its type reference. Codes not listed here, such as 14 or 17, fall
                // through to the reference's own signature.
                switch (reference.Symbol.TypeCode)
                {
                    case 0:
                        return PrimitiveType.Void;

                    case 1:
                        return PrimitiveType.Boolean;

                    case 2:
                        return PrimitiveType.Char;

                    case 4:
                        return PrimitiveType.UInt8;

                    case 3:
                        return PrimitiveType.Int8;

                    case 5:
                        return PrimitiveType.Int16;

                    case 6:
                        return PrimitiveType.UInt16;

                    case 7:
                        return PrimitiveType.Int32;

                    case 8:
                        return PrimitiveType.UInt32;

                    case 9:
                        return PrimitiveType.Int64;

                    case 10:
                        return PrimitiveType.UInt64;

                    case 11:
                        return PrimitiveType.Float32;

                    case 12:
                        return PrimitiveType.Float64;

                    case 13:
                        return PrimitiveType.String;

                    case 0x12:
                        return PrimitiveType.Object;

                    case 15:
                        return PrimitiveType.IntPtr;

                    case 0x10:
                        return PrimitiveType.UIntPtr;
                }
            }
            // Reached without fallback, when the symbol is null, or for an unlisted type code.
            return reference.Signature;
        }
        /// <summary>
        /// Both debug switches start as true, so symbols are written unless a switch turns them off
        /// before Begin.
        /// </summary>
        private bool debugPdb = true;
        private bool debugMdb = true;
        /// <summary>
        /// Starts as IL-only. Generate ORs in the strong-name and 32-bit flags, and satellites
        /// receive the final value.
        /// </summary>
        private CorHeaderFlags corFlags = CorHeaderFlags.ILOnly;
        /// <summary>
        /// Maps DLL names to module reference rows for GetModuleRef, so every P/Invoke into one DLL
        /// shares a single row.
        /// </summary>
        internal Dictionary<string, ModuleReference> typeRefCache = new Dictionary<string, ModuleReference>();
        /// <summary>
        /// Keyed by the module string of unresolved modifier types in GetTypeRef. It is kept apart
        /// from assemblyRefs, which holds only references given at start.
        /// </summary>
        private Hashtable externalAssemblyRefs = new Hashtable();
        public AssemblyGenerator()
        {
        }
        /// <summary>
        /// Resolves the method through the emitter and returns its resolution as an attribute
        /// constructor reference, or null when the resolution has another type. Callers skip the
        /// custom attribute when it is null, and CreateTypeLink also uses it to get a call target.
        /// </summary>
        public AttributeConstructorRef GetAttributeTypeRef(MethodSymbol method)
        {
            return (((IResolvedNode)this.Emitter.GetMethodRef(method)).GetResolution() as AttributeConstructorRef);
        }
        /// <summary>
        /// Creates a source document with an empty name and empty GUIDs.
        /// </summary>
        public override IResourceWriter NewSourceFile()
        {
            return new SourceDocument(SourceFile.GetSourceFile("", Guid.Empty, Guid.Empty, Guid.Empty));
        }
        /// <summary>
        /// Adds a DebuggableAttribute to the assembly when GenerateAttributes found none and
        /// symbols are on. It keeps only constructors with two parameters of type code 1, which
        /// ResolveType maps to Boolean.
        /// </summary>
        private void AddDebuggableAttribute(MetaDataElement target)
        {
            TypeReference type = this.Validator.FDebuggableAttributeTypeDef;
            MethodList constructors = new MethodList();
            // The constructors of the attribute type are gathered into a list that the loop below
            // filters in place.
            type.GetConstructors(Helpers.BuildRelationFlags(false, false), constructors);
            // Only a constructor taking exactly two bool parameters fits the fixed blob below. If
            // none remains, no attribute is added.
            for (int index = constructors.Count - 1; index >= 0; index--)
            {
                MethodSymbol constructor = constructors.GetItem(index);
                if ((constructor.ParameterCount != 2) || (constructor.GetParameter(0).Type.TypeCode != 1) || (constructor.GetParameter(1).Type.TypeCode != 1))
                {
                    constructors.RemoveAt(index);
                }
            }
            if (constructors.Count == 0)
            {
                return;
            }
            // This is the custom attribute blob for DebuggableAttribute(bool, bool). It holds the
            // prolog 0x0001, then true and true, then a named-argument count of zero.
            target.AddCustomAttribute(this.GetAttributeTypeRef(constructors.GetItem(0)), new byte[] { 1, 0, 1, 1, 0, 0 });
        }
        /// <summary>
        /// Validates declarative security attributes on one target, merges them into one permission
        /// set per SecurityAction, and writes each set as a security row. Each failure adds a
        /// diagnostic and sets HasErrors, and processing goes on with the next attribute.
        /// </summary>
        private void GenerateSecurityAttributes(object owner, MetaDataElement target, ArrayList attributes)
        {
            if (this.Emitter.Host.SecurityDomain == null)
            {
                // The security domain is created on the host the first time it is needed and
                // reused by later calls.
                this.Emitter.Host.SecurityDomain = new AppDomainHolder();
            }
            // Holds one permission source per action in the order actions first appear.
            ArrayList sets = new ArrayList();
            int index;
            AspectDeclaration attribute;
            SecurityAction action;
            TypeReference type;
            IPermissionSource set;
            int setIndex;
            TypeSignature signature;
            PermissionEntry entry;
            int namedIndex;
            NamedArgument named;
            CodeModel.ConstantInitializer constant;
            int writeIndex;
            IPermissionSource permissionSet;
            ConstantKind kind;
            byte[] blob;
            for (index = 0; index < attributes.Count; index++)
            {
                attribute = (AspectDeclaration) attributes[index];
                try
                {
                    // The only positional argument allowed is one constant of the SecurityAction
                    // type; anything else is rejected.
                    if ((attribute.Arguments.Count != 1) || (attribute.Arguments[0].Expression.ValueKind != ValueKind.Constant) || (((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.DeclaredType != this.Validator.FSecurityActionTypeDef))
                    {
                        this.Validator.AddDiagnostic(attribute, OpCode.InvalidSecurityArgument, "");
                        this.Emitter.HasErrors = true;
                    }
                    else
                    {
                        // The enum constant's integer value is read as the action, for example the
                        // value for Demand.
                        action = (SecurityAction) ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsInt32;
                        type = attribute.Constructor.DeclaringType;
                        // Security attribute types must come from another module. One declared in
                        // the module being compiled cannot be instantiated here.
                        if (type.Module == "")
                        {
                            this.Validator.AddDiagnostic(attribute, OpCode.SecurityAttributeInSameModule, "");
                            this.Emitter.HasErrors = true;
                        }
                        else
                        {
                            bool validTarget = true;
                            // Declarative actions are allowed only on types and methods. Request
                            // actions are allowed only on the assembly. Anything else is rejected.
                            switch (action)
                            {
                                case SecurityAction.Demand:
                                case SecurityAction.Assert:
                                case SecurityAction.Deny:
                                case SecurityAction.PermitOnly:
                                case SecurityAction.LinkDemand:
                                case SecurityAction.InheritanceDemand:
                                    if (!(target is ClassDefBuilder) && !(target is MethodDef))
                                    {
                                        validTarget = false;
                                    }
                                    break;

                                case SecurityAction.RequestMinimum:
                                case SecurityAction.RequestOptional:
                                case SecurityAction.RequestRefuse:
                                    if (!(target is AssemblyBuilder))
                                    {
                                        validTarget = false;
                                    }
                                    break;

                                default:
                                    validTarget = false;
                                    break;
                            }
                            if (!validTarget)
                            {
                                this.Validator.AddDiagnostic(attribute, OpCode.InvalidSecurityActionTarget, "");
                                this.Emitter.HasErrors = true;
                                // A rejected target skips this attribute only; the others are
                                // still processed.
                                continue;
                            }
                            set = null;
                            // There is one permission set per SecurityAction. Attributes with the
                            // same action are merged into it.
                            for (setIndex = 0; setIndex < sets.Count; setIndex++)
                            {
                                // The loop has no break, so if two sets ever shared an action the
                                // last one would be used.
                                if (((IPermissionSource) sets[setIndex]).Id == (int) action)
                                {
                                    set = (IPermissionSource) sets[setIndex];
                                }
                            }
                            // Runtime version 3 and above stores security attributes in attribute
                            // form. Older runtimes build a serialized permission set through the
                            // separate app domain.
                            if ((int) this.RuntimeVersion >= 3)
                            {
                                if (set == null)
                                {
                                    set = new SecurityAttributeSet(this.Validator);
                                    ((SecurityAttributeSet) set).SetAction((int) action);
                                    sets.Add(set);
                                }
                                // When the attribute type resolves to a class from another module,
                                // a type reference to it is added to the PE file.
                                signature = this.ResolveType(type, false);
                                if (signature is ValueTypeBuilder)
                                {
                                    this.peFile.AddTypeRef((ValueTypeBuilder) signature);
                                }
                                ((SecurityAttributeSet) set).Add(attribute);
                            }
                            else
                            {
                                if (set == null)
                                {
                                    // The first attribute for an action creates that action's set
                                    // through the security domain.
                                    set = this.Emitter.Host.SecurityDomain.CreatePermissionSet((int) action);
                                    sets.Add(set);
                                }
                                // Each attribute becomes one permission entry, and its named
                                // arguments become properties of that entry.
                                entry = this.Emitter.Host.SecurityDomain.AddPermission((PermissionSetBuilder) set, type);
                                for (namedIndex = 0; namedIndex < attribute.NamedArguments.Count; namedIndex++)
                                {
                                    named = attribute.NamedArguments[namedIndex];
                                    // Only constant named arguments can be stored; a non-constant
                                    // one is reported and the loop goes on with the next argument.
                                    if (named.Value.ValueKind != ValueKind.Constant)
                                    {
                                        this.Validator.AddDiagnostic(attribute, OpCode.InvalidSecurityArgument, "");
                                        this.Emitter.HasErrors = true;
                                    }
                                    else
                                    {
                                        constant = (CodeModel.ConstantInitializer) named.Value;
                                        // Codes follow the ResolveType mapping. The signed and
                                        // unsigned codes of one width share an accessor, for
                                        // example 5 and 6 both use AsUInt16 and 3 and 4 both use
                                        // AsByte, while 9, 10, 15 and 16 all use AsUInt64.
                                        switch (constant.Value.Kind)
                                        {
                                            // Kind 0xcb is read as a 64-bit integer.
                                            case 0xcb:
                                                entry.SetProperty(named.RawName, constant.Value.AsInt64);
                                                break;

                                            case 4:
                                                entry.SetProperty(named.RawName, constant.Value.AsByte);
                                                break;

                                            case 3:
                                                entry.SetProperty(named.RawName, constant.Value.AsByte);
                                                break;

                                            case 6:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt16);
                                                break;

                                            case 5:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt16);
                                                break;

                                            case 8:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt32);
                                                break;

                                            case 7:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt32);
                                                break;

                                            case 0x10:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt64);
                                                break;

                                            case 10:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt64);
                                                break;

                                            case 15:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt64);
                                                break;

                                            case 9:
                                                entry.SetProperty(named.RawName, constant.Value.AsUInt64);
                                                break;

                                            case 11:
                                                entry.SetProperty(named.RawName, constant.Value.AsSingle);
                                                break;

                                            case 12:
                                                entry.SetProperty(named.RawName, constant.Value.AsDouble);
                                                break;

                                            case 13:
                                                entry.SetProperty(named.RawName, constant.Value.AsString);
                                                break;

                                            case 2:
                                                entry.SetProperty(named.RawName, constant.Value.AsChar);
                                                break;

                                            case 1:
                                                entry.SetProperty(named.RawName, constant.Value.AsBoolean);
                                                break;

                                            // Kind 0xc9 is read with AsAnsiString and wrapped as a
                                            // type-name value.
                                            case 0xc9:
                                                entry.SetProperty(named.RawName, new TypeNameValue(constant.Value.AsAnsiString));
                                                break;

                                            // Any other kind, such as an array constant, is
                                            // reported as an invalid argument.
                                            default:
                                                this.Validator.AddDiagnostic(attribute, OpCode.InvalidSecurityArgument, "");
                                                this.Emitter.HasErrors = true;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // An exception while handling one attribute becomes a diagnostic with the
                    // exception message and type name; the loop continues with the next attribute.
                    this.Validator.AddDiagnostic(attribute, OpCode.SecurityAttributeFailed, exception.Message + "(" + exception.GetType().ToString() + ")");
                    this.Emitter.HasErrors = true;
                }
            }
            // Each set is serialized and attached with its action as the security kind. Targets
            // other than assembly, method or class are skipped.
            for (writeIndex = 0; writeIndex < sets.Count; writeIndex++)
            {
                permissionSet = (IPermissionSource) sets[writeIndex];
                // The set's Id is the SecurityAction value, passed on as the security kind.
                kind = (ConstantKind) permissionSet.Id;
                blob = permissionSet.SerializeToBytes();
                if (target is AssemblyBuilder)
                {
                    ((AssemblyBuilder) target).AddSecurity(kind, blob);
                }
                else if (target is MethodDef)
                {
                    ((MethodDef) target).AddSecurity(kind, blob);
                }
                else if (target is ClassDefBuilder)
                {
                    ((ClassDefBuilder) target).AddSecurity(kind, blob);
                }
            }
        }
        /// <summary>
        /// Returns the module reference row for a DLL name, adding it on first use. "kernel32" and
        /// "KERNEL32" get separate rows.
        /// </summary>
        internal ModuleReference GetModuleRef(string dllName)
        {
            ModuleReference result;
            // Module refs are cached by DLL name, which is case-sensitive as a dictionary key.
            this.typeRefCache.TryGetValue(dllName, out result);
            if (result == null)
            {
                // A miss adds the row to the PE file and caches it, so later imports from the same
                // DLL reuse it.
                result = this.peFile.AddModuleRef(dllName);
                this.typeRefCache[dllName] = result;
            }
            return result;
        }
        /// <summary>
        /// Runs the base registration first and then adds the export attribute type, so the
        /// validator knows it before any source attribute is bound.
        /// </summary>
        public override void AddInternalTypes(ValidatorBase validator)
        {
            base.AddInternalTypes(validator);
            // Registers the compiler-only export attribute type. ProcessCompilerAttribute later
            // recognises it by reference identity.
            this.exportAttributeType = new ExportAttributeType(null, validator, validator.FAttributeTypeDef, validator.FindType("SYSTEM.RUNTIME.INTEROPSERVICES.CALLINGCONVENTION"));
            validator.RegisterType(this.exportAttributeType);
        }
        /// <summary>
        /// Handles compiler-only attribute types. It returns true when the type was recognised,
        /// always setting attribute to null so that no custom attribute is written, and false for
        /// any other type so GenerateAttributes tries its own checks.
        /// </summary>
        protected virtual bool ProcessCompilerAttribute(object owner, TypeReference type, object target, ref AspectDeclaration attribute)
        {
            if (type == this.exportAttributeType)
            {
                // Exports are rejected while the validator reports IsCompleted as false.
                if (!this.Validator.IsCompleted)
                {
                    this.Emitter.HasErrors = true;
                    // ErrorReported limits the diagnostic to one per compilation. HasErrors is
                    // still set for every offending use.
                    if (!this.exportAttributeType.ErrorReported)
                    {
                        this.exportAttributeType.ErrorReported = true;
                        this.Validator.AddDiagnostic(owner as SourceLocation, OpCode.ExportNotAllowed, "");
                    }
                    attribute = null;
                    return true;
                }
                // Exports are accepted only when the output is a library.
                if (!this.Emitter.IsLibrary)
                {
                    this.Emitter.HasErrors = true;
                    if (!this.exportAttributeType.ErrorReported)
                    {
                        this.exportAttributeType.ErrorReported = true;
                        this.Validator.AddDiagnostic(owner as SourceLocation, OpCode.ExportRequiresLibrary, "");
                    }
                    attribute = null;
                    return true;
                }
                // Export stubs are machine specific. Only x86 and x64 are accepted, and the export
                // table machine type follows the platform.
                if ((this.Platform == DotNetMode.anycpu) || (this.Platform == DotNetMode.ia64))
                {
                    this.Emitter.HasErrors = true;
                    if (!this.exportAttributeType.ErrorReported)
                    {
                        this.exportAttributeType.ErrorReported = true;
                        this.Validator.AddDiagnostic(owner as SourceLocation, OpCode.ExportRequiresPlatform, "");
                    }
                    attribute = null;
                    return true;
                }
                // The owner is taken to be the method definition that carries the attribute.
                MethodDefinition method = owner as MethodDefinition;
                string exportName = method.Name;
                // Winapi is the default when no usable second argument is given.
                CallingConvention convention = CallingConvention.Winapi;
                // Only static methods can be exported.
                if (!method.IsStatic)
                {
                    this.Validator.AddDiagnostic(method, OpCode.ExportRequiresStatic, null);
                    this.Emitter.HasErrors = true;
                    attribute = null;
                    return true;
                }
                // Neither the method nor its declaring type may have generic parameters.
                if ((method.GenericParameterCount > 0) || (method.DeclaringType.GenericParameterCount > 0))
                {
                    this.Validator.AddDiagnostic(method, OpCode.ExportGenericNotAllowed, null);
                    this.Emitter.HasErrors = true;
                    attribute = null;
                    return true;
                }
                // The first argument, if it is a string constant, overrides the export name.
                // Otherwise the method name is used.
                if ((attribute.Arguments.Count >= 1) && ((attribute.Arguments[0].Expression is CodeModel.ConstantInitializer) && (((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.Kind == 13)))
                {
                    exportName = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                }
                if ((attribute.Arguments.Count >= 2) && (attribute.Arguments[1].Expression is CodeModel.ConstantInitializer))
                {
                    // The second argument may be an enum constant (type code 0xcb) or an integer.
                    // Any other value keeps Winapi.
                    if ((((CodeModel.ConstantInitializer) attribute.Arguments[1].Expression).Value.Kind == 0xcb) || ((CodeModel.ConstantInitializer) attribute.Arguments[1].Expression).Value.IsIntegral)
                    {
                        // The integer is cast straight to CallingConvention, so the value of
                        // CallingConvention.Cdecl selects Cdecl.
                        convention = (CallingConvention) ((CodeModel.ConstantInitializer) attribute.Arguments[1].Expression).Value.AsInt32;
                    }
                }
                if (this.exportTable == null)
                {
                    // Only x86 and x64 reach this point, so every platform other than x64 gets an
                    // I386 table.
                    if (this.Platform == DotNetMode.x64)
                    {
                        // The table is named after the output file name without its directory.
                        this.exportTable = new ModuleRefTable(MachineType.AMD64, Path.GetFileName(this.peFile.FileName));
                    }
                    else
                    {
                        this.exportTable = new ModuleRefTable(MachineType.I386, Path.GetFileName(this.peFile.FileName));
                    }
                    // Export ordinals start at 1. The table is created on the first export and
                    // attached to the PE file once.
                    this.exportTable.OrdinalBase = 1;
                    this.peFile.SetExportTable(this.exportTable);
                }
                int index;
                for (index = 0; index < this.exportTable.Count; index++)
                {
                    // Export names are compared ordinally and case-sensitively. The second method
                    // that uses a name gets the diagnostic and is not exported.
                    if (string.CompareOrdinal(this.exportTable[index].Name, exportName) == 0)
                    {
                        this.Validator.AddDiagnostic(method, OpCode.DuplicateExportName, exportName);
                        this.Emitter.HasErrors = true;
                        attribute = null;
                        return true;
                    }
                }
                // The entry is added before the modifier is resolved, so the export stays even if
                // the modifier type is not found below.
                ExportEntry entry = new ExportEntry();
                entry.Name = exportName;
                entry.Method = (MethodDef) target;
                this.exportTable.Add(entry);
                MetaDataItem conventionType = null;
                // Cdecl, FastCall and ThisCall get their own CallConv type; Winapi, StdCall and
                // any other value get the StdCall type.
                switch (convention)
                {
                    case CallingConvention.Cdecl:
                        conventionType = this.ResolveType(this.Emitter.Project.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLCONVCDECL"), false) as MetaDataItem;
                        break;

                    case CallingConvention.FastCall:
                        conventionType = this.ResolveType(this.Emitter.Project.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLCONVFASTCALL"), false) as MetaDataItem;
                        break;

                    case CallingConvention.ThisCall:
                        conventionType = this.ResolveType(this.Emitter.Project.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLCONVTHISCALL"), false) as MetaDataItem;
                        break;

                    default:
                        conventionType = this.ResolveType(this.Emitter.Project.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.CALLCONVSTDCALL"), false) as MetaDataItem;
                        break;
                }
                // When the CallConv type cannot be resolved, the return type is left unchanged.
                if (conventionType != null)
                {
                    ((MethodDef) target).SetReturnType(new BranoMex.Prirara.PERWAPI.ModifiedType(((MethodDef) target).GetReturnType(), ModifierKind.Optional, conventionType));
                }
                // The export attribute is consumed here and never written as a custom attribute.
                attribute = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Emits one attribute as a plain custom attribute, with none of the special handling in
        /// GenerateAttributes. It returns false only when encoding fails; a constructor that does
        /// not resolve drops the attribute but still returns true.
        /// </summary>
        public override bool GenerateAttribute(object owner, object target, AspectDeclaration attribute)
        {
            if (target is IResolvedNode)
            {
                target = ((IResolvedNode) target).GetResolution();
            }
            // Encoding uses the constructor together with the positional and named arguments.
            byte[] blob = this.Validator.EncodeToBytes(attribute.Constructor, attribute.Arguments, attribute.NamedArguments);
            if (blob == null)
            {
                return false;
            }
            AttributeConstructorRef constructor = this.GetAttributeTypeRef(attribute.Constructor);
            if (constructor != null)
            {
                ((MetaDataElement) target).AddCustomAttribute(constructor, blob);
            }
            return true;
        }
        /// <summary>
        /// Handles all attributes of one target in a single pass. Recognised attributes become
        /// flags, layout, marshalling, P/Invoke, export or security data and are usually consumed,
        /// assembly info strings are stored, and every attribute still non-null is written as a
        /// custom attribute. Security attributes, the automatic Debuggable attribute and aspects
        /// are handled after the loop.
        /// </summary>
        public override bool GenerateAttributes(object owner, object target, AttributeList attributes)
        {
            // The unresolved target is kept because the StructLayout branch sets the layout kind
            // through the original type builder, not through the resolved class.
            object original = target;
            if (target is IResolvedNode)
            {
                target = ((IResolvedNode) target).GetResolution();
            }
            // A type defined here is written through its class definition.
            if (target is TypeDefinitionHandle)
            {
                target = ((TypeDefinitionHandle) target).Definition;
            }
            // Set when the source already has a Debuggable attribute, which stops the automatic
            // one after the loop.
            bool hasDebuggable = false;
            // Security attributes are collected here because all attributes with the same action
            // must be merged before anything is written.
            ArrayList securityAttributes = new ArrayList();
            if (attributes != null)
            {
                NamedArgument named;
                for (int index = 0; index < attributes.Count; index++)
                {
                    AspectDeclaration attribute = attributes[index];
                    // Aspects and attributes without a bound constructor are not handled in this
                    // loop.
                    if (!attribute.IsAspect() && (attribute.Constructor != null))
                    {
                        TypeReference type = attribute.Constructor.DeclaringType;
                        // The hash is taken from the upper-case full name, so it is compared with
                        // the static hashes of the upper-case names at the end of the class.
                        int hash = Helpers.GetStringHash(type.UpperFullName);
                        uint size, pack;
                        TypeDefFlags typeFlags;
                        NativeTypeSpec nativeType;
                        SafeArrayMarshalSpec marshalSpec;
                        DllImportAttribute import;
                        ImportFlags pinvokeFlags;
                        byte[] blob;
                        AttributeConstructorRef constructor;
                        // The hash is checked first as a cheap filter. The full-name comparison
                        // decides the match.
                        if ((hash == SuppressUnmanagedCodeSecurityAttributeHash) && (type.UpperFullName == SuppressUnmanagedCodeSecurityAttributeName))
                        {
                            // SuppressUnmanagedCodeSecurity only adds the HasSecurity flag; the
                            // attribute is not consumed and is also written as a custom attribute.
                            if (target is ClassDefBuilder)
                            {
                                ((ClassDefBuilder) target).AddFlags((TypeDefFlags) ClassDefBuilder.HasSecurity);
                            }
                            else if (target is MethodDef)
                            {
                                ((MethodDef) target).AddMethodFlags((MethodDefFlags) MethodDef.HasSecurity);
                            }
                        }
                        else if ((this.Validator.FSecurityAttributeTypeDef != null) && this.Validator.FSecurityAttributeTypeDef.IsCompatibleWith(type, null))
                        {
                            // Security attributes are collected and written after the loop,
                            // grouped by action, rather than emitted as custom attributes.
                            securityAttributes.Add(attribute);
                            attribute = null;
                        }
                        else if (!(type is CompilerAttributeType) || !this.ProcessCompilerAttribute(owner, type, target, ref attribute))
                        {
                            // The seven assembly info attributes match only on the assembly, with
                            // exactly one constant argument; the value is stored for the version
                            // resource and the attribute is still written.
                            if ((hash == CopyrightAttributeHash) && (type.UpperFullName == CopyrightAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.copyright = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == DescriptionAttributeHash) && (type.UpperFullName == DescriptionAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.description = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == FileVersionAttributeHash) && (type.UpperFullName == FileVersionAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.fileVersionText = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == CompanyAttributeHash) && (type.UpperFullName == CompanyAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.company = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == ProductAttributeHash) && (type.UpperFullName == ProductAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.product = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == TrademarkAttributeHash) && (type.UpperFullName == TrademarkAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.trademark = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == TitleAttributeHash) && (type.UpperFullName == TitleAttributeName) && (target is AssemblyBuilder) && (attribute.Arguments.Count == 1) && (attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant))
                            {
                                this.title = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                            }
                            else if ((hash == FieldOffsetAttributeHash) && (type.UpperFullName == FieldOffsetAttributeName) && (target is FieldDefBuilder))
                            {
                                // FieldOffset takes the offset as an unsigned 32-bit constant, and
                                // the attribute is consumed.
                                if ((attribute.Arguments.Count != 1) || (attribute.Arguments[0].Expression.ValueKind != ValueKind.Constant))
                                {
                                    this.Emitter.HasErrors = true;
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidAttributeArgument, "");
                                }
                                ((FieldDefBuilder) target).SetOffset(((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsUInt32);
                                attribute = null;
                            }
                            else if ((hash == MethodImplAttributeHash) && (type.UpperFullName == MethodImplAttributeName) && (target is MethodDef))
                            {
                                // MethodImpl without arguments is dropped at once; continue skips
                                // the custom attribute for it.
                                if (attribute.Arguments.Count == 0)
                                {
                                    attribute = null;
                                    continue;
                                }
                                if ((attribute.Arguments.Count != 1) || (attribute.Arguments[0].Expression.ValueKind != ValueKind.Constant))
                                {
                                    this.Emitter.HasErrors = true;
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidAttributeArgument, "");
                                }
                                ((MethodDef) target).SetImplFlags((MethodImplFlags) ((int) (((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsUInt32 & 0xFFFFFFFC) | (int) ((MethodDef) target).GetImplFlags()));
                                for (int namedIndex = 0; namedIndex < attribute.NamedArgumentCount; namedIndex++)
                                {
                                    // Named arguments are matched by upper-case name, and only
                                    // enum-kind constants set the code type.
                                    if ((attribute.NamedArguments[namedIndex].Name == "METHODCODETYPE") && ((attribute.NamedArguments[namedIndex].Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) attribute.NamedArguments[namedIndex].Value).Value.Kind == 0xcb)))
                                    {
                                        MethodCodeType codeType = (MethodCodeType) ((CodeModel.ConstantInitializer) attribute.NamedArguments[namedIndex].Value).Value.AsInt32;
                                        // Native, OPTIL and Runtime replace the bits under
                                        // CodeTypeMask; any other value clears them.
                                        switch (codeType)
                                        {
                                            case MethodCodeType.Native:
                                                ((MethodDef) target).SetImplFlags((((MethodDef) target).GetImplFlags() & ~MethodImplFlags.CodeTypeMask) | MethodImplFlags.Native);
                                                break;

                                            case MethodCodeType.OPTIL:
                                                ((MethodDef) target).SetImplFlags((((MethodDef) target).GetImplFlags() & ~MethodImplFlags.CodeTypeMask) | MethodImplFlags.OPTIL);
                                                break;

                                            case MethodCodeType.Runtime:
                                                ((MethodDef) target).SetImplFlags((((MethodDef) target).GetImplFlags() & ~MethodImplFlags.CodeTypeMask) | MethodImplFlags.Runtime);
                                                break;

                                            default:
                                                ((MethodDef) target).SetImplFlags(((MethodDef) target).GetImplFlags() & ~MethodImplFlags.CodeTypeMask);
                                                break;
                                        }
                                    }
                                }
                                attribute = null;
                            }
                            else if ((hash == ComImportAttributeHash) && (type.UpperFullName == ComImportAttributeName) && (target is ClassDefBuilder))
                            {
                                ((ClassDefBuilder) target).AddFlags(TypeDefFlags.Import);
                                attribute = null;
                            }
                            else if ((hash == StructLayoutAttributeHash) && (type.UpperFullName == StructLayoutAttributeName) && (target is ClassDefBuilder))
                            {
                                if ((attribute.Arguments.Count != 1) || (attribute.Arguments[0].Expression.ValueKind != ValueKind.Constant))
                                {
                                    this.Emitter.HasErrors = true;
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidAttributeArgument, "");
                                }
                                else
                                {
                                    // The LayoutKind value is read as an unsigned 32-bit constant.
                                    uint layout = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsUInt32;
                                    // These are LayoutKind values: 0 Sequential, 2 Explicit, 3
                                    // Auto. Other values leave the layout unchanged.
                                    switch (layout)
                                    {
                                        case 3:
                                            ((ITypeBuilder) original).SetLayout(TypeLayout.Auto);
                                            break;

                                        case 2:
                                            ((ITypeBuilder) original).SetLayout(TypeLayout.Explicit);
                                            break;

                                        case 0:
                                            ((ITypeBuilder) original).SetLayout(TypeLayout.Sequential);
                                            break;
                                    }
                                    // Size and pack stay 0 unless given as integer constants.
                                    size = 0;
                                    pack = 0;
                                    named = attribute.NamedArguments.Find("SIZE");
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && Helpers.IsIntegerKind(((CodeModel.ConstantInitializer) named.Value).Value.Kind)))
                                    {
                                        size = ((CodeModel.ConstantInitializer) named.Value).Value.AsUInt32;
                                    }
                                    named = attribute.NamedArguments.Find("PACK");
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && Helpers.IsIntegerKind(((CodeModel.ConstantInitializer) named.Value).Value.Kind)))
                                    {
                                        pack = ((CodeModel.ConstantInitializer) named.Value).Value.AsUInt32;
                                    }
                                    // A class layout row is written only when Size or Pack is
                                    // non-zero.
                                    if ((size != 0) || (pack != 0))
                                    {
                                        ((ClassDefBuilder) target).SetLayout((int) pack, (int) size);
                                    }
                                    named = attribute.NamedArguments.Find("CHARSET");
                                    if ((named != null) && (named.Value.ValueKind == ValueKind.Constant))
                                    {
                                        // CharSet is accepted as an integer constant or as a
                                        // constant of an enum-coded type.
                                        if (Helpers.IsIntegerKind(((CodeModel.ConstantInitializer) named.Value).Value.Kind) || (((CodeModel.ConstantInitializer) named.Value).Value.DeclaredType.TypeCode == 0xcb))
                                        {
                                            typeFlags = ((ClassDefBuilder) target).GetFlags();
                                            // Both charset bits are cleared first, so the default
                                            // is Ansi. The value 4 (Auto) sets AutoClass and 3
                                            // (Unicode) sets UnicodeClass.
                                            if ((typeFlags & TypeDefFlags.AutoClass) != 0)
                                            {
                                                // XOR clears the bit here only because it was tested
                                                // as set just before.
                                                typeFlags ^= TypeDefFlags.AutoClass;
                                            }
                                            if ((typeFlags & TypeDefFlags.UnicodeClass) != 0)
                                            {
                                                typeFlags ^= TypeDefFlags.UnicodeClass;
                                            }
                                            // Any other value, such as 2, leaves both charset bits
                                            // cleared.
                                            switch (((CodeModel.ConstantInitializer) named.Value).Value.AsUInt32)
                                            {
                                                case 4:
                                                    typeFlags |= TypeDefFlags.AutoClass;
                                                    break;

                                                case 3:
                                                    typeFlags |= TypeDefFlags.UnicodeClass;
                                                    break;
                                            }
                                            ((ClassDefBuilder) target).SetFlags(typeFlags);
                                        }
                                    }
                                }
                                // StructLayout is consumed even when its argument was invalid.
                                attribute = null;
                            }
                            else if ((hash == MarshalAsAttributeHash) && (type.UpperFullName == MarshalAsAttributeName) && ((target is ParameterTypeBuilder) || (target is FieldDefBuilder)))
                            {
                                if ((attribute.Arguments.Count != 1) || (attribute.Arguments[0].Expression.ValueKind != ValueKind.Constant))
                                {
                                    this.Emitter.HasErrors = true;
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidAttributeArgument, "");
                                }
                                else
                                {
                                    // Known native types are reused. Unknown values are truncated
                                    // to a byte and wrapped as a new spec.
                                    nativeType = NativeTypeSpec.Find(((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsInt16);
                                    if (nativeType == null)
                                    {
                                        nativeType = new NativeTypeSpec((byte) ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsInt16);
                                    }
                                    // Every MarshalAs builds this spec type, and the named
                                    // arguments below fill its optional parts.
                                    marshalSpec = new SafeArrayMarshalSpec((MetaDataElement) target, nativeType);
                                    named = attribute.NamedArguments.Find("ARRAYSUBTYPE");
                                    // ArraySubType is taken only from an enum-kind constant.
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 0xcb)))
                                    {
                                        marshalSpec.ArraySubType = (VariantKind) ((CodeModel.ConstantInitializer) named.Value).Value.AsInt32;
                                    }
                                    named = attribute.NamedArguments.Find("MARSHALCOOKIE");
                                    // MarshalCookie must be a string constant, kind 13.
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 13)))
                                    {
                                        marshalSpec.MarshalCookie = ((CodeModel.ConstantInitializer) named.Value).Value.AsString;
                                    }
                                    // MarshalTypeRef (a type value) takes precedence over the
                                    // MarshalType string.
                                    named = attribute.NamedArguments.Find("MARSHALTYPEREF");
                                    // Kind 0xc9 is read with AsAnsiString, the same kind the
                                    // security code wraps as a type-name value.
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 0xc9)))
                                    {
                                        marshalSpec.MarshalType = ((CodeModel.ConstantInitializer) named.Value).Value.AsAnsiString;
                                    }
                                    else
                                    {
                                        named = attribute.NamedArguments.Find("MARSHALTYPE");
                                        if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 13)))
                                        {
                                            marshalSpec.MarshalType = ((CodeModel.ConstantInitializer) named.Value).Value.AsString;
                                        }
                                    }
                                    named = attribute.NamedArguments.Find("SAFEARRAYSUBTYPE");
                                    // SafeArraySubType is also taken only from an enum-kind
                                    // constant.
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 0xcb)))
                                    {
                                        marshalSpec.SafeArraySubType = (NativeTypeKind) ((CodeModel.ConstantInitializer) named.Value).Value.AsInt32;
                                    }
                                    named = attribute.NamedArguments.Find("SAFEARRAYUSERDEFINEDSUBTYPE");
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) named.Value).Value.Kind == 0xc9)))
                                    {
                                        marshalSpec.SafeArrayUserDefinedSubType = ((CodeModel.ConstantInitializer) named.Value).Value.AsAnsiString;
                                    }
                                    named = attribute.NamedArguments.Find("SIZECONST");
                                    // SizeConst and SizeParamIndex accept any integer-kind
                                    // constant.
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && Helpers.IsIntegerKind(((CodeModel.ConstantInitializer) named.Value).Value.Kind)))
                                    {
                                        marshalSpec.SizeConst = ((CodeModel.ConstantInitializer) named.Value).Value.AsInt32;
                                    }
                                    named = attribute.NamedArguments.Find("SIZEPARAMINDEX");
                                    if ((named != null) && ((named.Value.ValueKind == ValueKind.Constant) && Helpers.IsIntegerKind(((CodeModel.ConstantInitializer) named.Value).Value.Kind)))
                                    {
                                        marshalSpec.SizeParamIndex = ((CodeModel.ConstantInitializer) named.Value).Value.AsInt32;
                                    }
                                    // The finished spec goes to whichever of field or parameter
                                    // the target is.
                                    if (target is FieldDefBuilder)
                                    {
                                        ((FieldDefBuilder) target).SetMarshalInfo(marshalSpec);
                                    }
                                    else
                                    {
                                        ((ParameterTypeBuilder) target).SetMarshalInfo(marshalSpec);
                                    }
                                }
                                // MarshalAs is consumed, whether or not its argument was valid.
                                attribute = null;
                            }
                            else if ((hash == KeyFileAttributeHash) && ((type.UpperFullName == KeyFileAttributeName) && (target is AssemblyBuilder)))
                            {
                                // A key file or key name from the command line takes precedence.
                                // The attribute is used only when none was given.
                                if ((this.KeyFile == null) || (this.KeyFile == ""))
                                {
                                    this.KeyFile = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                                }
                            }
                            else if ((hash == DelaySignAttributeHash) && ((type.UpperFullName == DelaySignAttributeName) && (target is AssemblyBuilder)))
                            {
                                // Unlike the key file and key name, DelaySign always takes the
                                // attribute's value, so the last such attribute decides.
                                this.DelaySign = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsBoolean;
                            }
                            else if ((hash == KeyNameAttributeHash) && ((type.UpperFullName == KeyNameAttributeName) && (target is AssemblyBuilder)))
                            {
                                if ((this.KeyName == null) || (this.KeyName == ""))
                                {
                                    this.KeyName = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString;
                                }
                            }
                            else if ((hash == VersionAttributeHash) && ((type.UpperFullName == VersionAttributeName) && (target is AssemblyBuilder)))
                            {
                                try
                                {
                                    this.AssemblyVersion = Helpers.ParseVersion(((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString);
                                }
                                catch
                                {
                                    this.Emitter.HasErrors = true;
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidValue, "Invalid version string");
                                }
                                attribute = null;
                            }
                            else if ((hash == InAttributeHash) && ((type.UpperFullName == InAttributeName) && (target is ParameterTypeBuilder)))
                            {
                                ((ParameterTypeBuilder) target).AddFlags(ParameterFlags.In);
                                attribute = null;
                            }
                            else if ((hash == OutAttributeHash) && ((type.UpperFullName == OutAttributeName) && (target is ParameterTypeBuilder)))
                            {
                                ((ParameterTypeBuilder) target).AddFlags(ParameterFlags.Out);
                                attribute = null;
                            }
                            else if ((hash == OptionalAttributeHash) && ((type.UpperFullName == OptionalAttributeName) && (target is ParameterTypeBuilder)))
                            {
                                ((ParameterTypeBuilder) target).AddFlags(ParameterFlags.Optional);
                                attribute = null;
                            }
                            else if ((hash == NonSerializedAttributeHash) && ((type.UpperFullName == NonSerializedAttributeName) && (target is FieldDefBuilder)))
                            {
                                ((FieldDefBuilder) target).AddFieldFlags(FieldDefFlags.NotSerialized);
                                attribute = null;
                            }
                            else if ((hash == SerializableAttributeHash) && ((type.UpperFullName == SerializableAttributeName) && (target is ClassDefBuilder)))
                            {
                                ((ClassDefBuilder) target).AddFlags(TypeDefFlags.Serializable);
                                attribute = null;
                            }
                            else if ((hash == DllImportAttributeHash) && ((type.UpperFullName == DllImportAttributeName) && (target is MethodDef)))
                            {
                                // DllImport on a method that is not external is reported, and the
                                // P/Invoke row is still built.
                                if (!((MethodDefinition) owner).IsExternal)
                                {
                                    this.Validator.AddDiagnostic(attribute, OpCode.DllImportRequiresExternal, "");
                                }
                                import = new DllImportAttribute(((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString);
                                named = attribute.NamedArguments.Find("BESTFITMAPPING");
                                // Named arguments are read with the accessor for their expected
                                // type, without checking the constant kind.
                                if (named != null)
                                {
                                    import.BestFitMapping = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                named = attribute.NamedArguments.Find("CALLINGCONVENTION");
                                if (named != null)
                                {
                                    import.CallingConvention = (CallingConvention) ((CodeModel.ConstantInitializer) named.Value).Value.AsUInt32;
                                }
                                named = attribute.NamedArguments.Find("CHARSET");
                                if (named != null)
                                {
                                    import.CharSet = (CharSet) ((CodeModel.ConstantInitializer) named.Value).Value.AsUInt32;
                                }
                                named = attribute.NamedArguments.Find("BESTFITMAPPING");
                                if (named != null)
                                {
                                    import.BestFitMapping = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                named = attribute.NamedArguments.Find("ENTRYPOINT");
                                if (named != null)
                                {
                                    import.EntryPoint = ((CodeModel.ConstantInitializer) named.Value).Value.AsString;
                                }
                                named = attribute.NamedArguments.Find("EXACTSPELLING");
                                if (named != null)
                                {
                                    import.ExactSpelling = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                named = attribute.NamedArguments.Find("PRESERVESIG");
                                // PreserveSig defaults to true when it is not given.
                                if (named != null)
                                {
                                    import.PreserveSig = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                else
                                {
                                    import.PreserveSig = true;
                                }
                                named = attribute.NamedArguments.Find("SETLASTERROR");
                                if (named != null)
                                {
                                    import.SetLastError = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                named = attribute.NamedArguments.Find("THROWONUNMAPPABLECHAR");
                                if (named != null)
                                {
                                    import.ThrowOnUnmappableChar = ((CodeModel.ConstantInitializer) named.Value).Value.AsBoolean;
                                }
                                // Without an EntryPoint, the imported function name is the method
                                // name.
                                if (import.EntryPoint == null)
                                {
                                    import.EntryPoint = ((MethodDefinition) owner).Name;
                                }
                                // The flags are rebuilt from the parsed attribute and do not read
                                // any earlier P/Invoke flags of the method.
                                pinvokeFlags = ImportFlags.None;
                                // Unknown calling conventions are emitted as Winapi. A charset not
                                // listed adds no charset flag.
                                switch (import.CallingConvention)
                                {
                                    // For example, CallingConvention.Cdecl with CharSet.Unicode
                                    // and SetLastError gives Cdecl, Unicode and SupportsLastError.
                                    case CallingConvention.Cdecl:
                                        pinvokeFlags |= ImportFlags.Cdecl;
                                        break;

                                    case CallingConvention.FastCall:
                                        pinvokeFlags |= ImportFlags.FastCall;
                                        break;

                                    case CallingConvention.StdCall:
                                        pinvokeFlags |= ImportFlags.StdCall;
                                        break;

                                    case CallingConvention.ThisCall:
                                        pinvokeFlags |= ImportFlags.ThisCall;
                                        break;

                                    case CallingConvention.Winapi:
                                        pinvokeFlags |= ImportFlags.Winapi;
                                        break;

                                    default:
                                        pinvokeFlags |= ImportFlags.Winapi;
                                        break;
                                }
                                switch (import.CharSet)
                                {
                                    case CharSet.Ansi:
                                        pinvokeFlags |= ImportFlags.Ansi;
                                        break;

                                    case CharSet.Auto:
                                        pinvokeFlags |= ImportFlags.Auto;
                                        break;

                                    case CharSet.Unicode:
                                        pinvokeFlags |= ImportFlags.Unicode;
                                        break;
                                }
                                // SetLastError maps to the SupportsLastError P/Invoke flag.
                                if (import.SetLastError)
                                {
                                    pinvokeFlags |= ImportFlags.SupportsLastError;
                                }
                                // PreserveSig is stored as a method impl flag, not as a P/Invoke
                                // flag.
                                if (import.PreserveSig)
                                {
                                    ((MethodDef) target).AddImplFlags(MethodImplFlags.PreserveSig);
                                }
                                ((MethodDef) target).AddPInvokeInfo(this.GetModuleRef(import.Value), import.EntryPoint, pinvokeFlags);
                                attribute = null;
                            }
                            else if ((hash == DebuggableAttributeHash) && ((type.UpperFullName == DebuggableAttributeName) && (target is AssemblyBuilder)))
                            {
                                // Only noted here; the attribute itself is written below as given.
                                hasDebuggable = true;
                            }
                            else if (((hash == GuidAttributeHash) && (type.UpperFullName == GuidAttributeName)) && ((attribute.Arguments.Count == 1) && ((attribute.Arguments[0].Expression.ValueKind == ValueKind.Constant) && (((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.Kind == 13))))
                            {
                                try
                                {
                                    // The new Guid is discarded; the call only checks that the
                                    // text parses.
                                    new Guid(((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString);
                                    // The value is first checked by the Guid constructor, which
                                    // throws on bad text. Surrounding braces are then removed, so
                                    // "{…}" is stored without them.
                                    if (((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString.StartsWith("{"))
                                    {
                                        ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString = ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString.Substring(1, ((CodeModel.ConstantInitializer) attribute.Arguments[0].Expression).Value.AsString.Length - 2);
                                    }
                                }
                                catch
                                {
                                    this.Validator.AddDiagnostic(attribute, OpCode.InvalidGuid, "");
                                    this.Emitter.HasErrors = true;
                                }
                            }
                        }
                        // A null attribute means it was fully turned into metadata flags or
                        // tables. Anything else is also emitted as a normal custom attribute,
                        // including key, version info, Guid and Debuggable attributes.
                        if (attribute != null)
                        {
                            // Because the Guid branch rewrites the constant in place, the encoded
                            // blob holds the value without braces.
                            blob = this.Validator.EncodeToBytes(attributes[index].Constructor, attributes[index].Arguments, attributes[index].NamedArguments);
                            if (blob == null)
                            {
                                // An encoding failure ends the whole call; later attributes,
                                // security sets and aspects of this target are then not processed.
                                return false;
                            }
                            // A constructor that does not resolve drops this attribute and goes on
                            // to the next one.
                            constructor = this.GetAttributeTypeRef(attributes[index].Constructor);
                            if (constructor != null)
                            {
                                ((MetaDataElement) target).AddCustomAttribute(constructor, blob);
                            }
                        }
                    }
                }
            }
            // A Debuggable attribute is added only when symbols are emitted and the assembly does
            // not declare one itself.
            if (!hasDebuggable && (target is AssemblyBuilder) && this.emitSymbols)
            {
                this.AddDebuggableAttribute((MetaDataElement) target);
            }
            if (securityAttributes.Count > 0)
            {
                // Security sets are written only after every custom attribute of the target has
                // been added.
                this.GenerateSecurityAttributes(owner as SourceLocation, (MetaDataElement) target, securityAttributes);
            }
            // Aspects are passed on after all plain attributes have been handled.
            this.FinishAttributes((attributes == null) ? null : attributes.Aspects, owner as SourceLocation);
            return true;
        }
        /// <summary>
        /// Adds a top-level class for a dotted name and returns its definition handle. For example,
        /// "A.B.C" gives namespace "A.B" and name "C"; a name without a dot goes to the global
        /// namespace.
        /// </summary>
        public override ITypeBuilder CreateType(string name)
        {
            int dot = name.LastIndexOf('.');
            string nameSpace;
            if (dot == -1)
            {
                nameSpace = "";
            }
            else
            {
                nameSpace = name.Substring(0, dot);
                name = name.Substring(dot + 1);
            }
            // The class starts with the StaticClass flags; the returned handle has no model type
            // attached.
            ClassDefBuilder definition = this.peFile.AddClass(TypeDefFlags.StaticClass, nameSpace, name);
            return new TypeDefinitionHandle(this, definition, null);
        }
        /// <summary>
        /// Builds the nested value type for a fixed-size buffer field: a sequential, sealed, public
        /// struct with one "FixedElementField" of the element type and an explicit total size. On
        /// bad input it reports InvalidFixedBuffer and returns the UInt32 type so that callers
        /// still get a type.
        /// </summary>
        private ITypeScope CreateFixedBufferType(BoundedArray array)
        {
            if (array.ElementType == null)
            {
                this.Emitter.HasErrors = true;
                this.Validator.AddDiagnostic(array, OpCode.InvalidFixedBuffer, "<unknown type>");
                return this.GetTypeRef(this.Validator.UInt32Type);
            }
            int suffix;
            int elementSize = 0;
            // Type codes follow the ResolveType mapping: 3 and 4 are one byte, 2, 5 and 6 are two
            // bytes, 7, 8 and 11 are four bytes, and 9, 10 and 12 are eight bytes. Boolean and
            // every other code leave elementSize at 0.
            switch (array.ElementType.TypeCode)
            {
                case 3:
                case 4:
                    elementSize = 1;
                    break;

                case 2:
                case 5:
                case 6:
                    elementSize = 2;
                    break;

                case 7:
                case 8:
                    elementSize = 4;
                    break;

                case 9:
                case 10:
                    elementSize = 8;
                    break;

                case 11:
                    elementSize = 4;
                    break;

                case 12:
                    elementSize = 8;
                    break;
            }
            if (elementSize == 0)
            {
                this.Emitter.HasErrors = true;
                this.Validator.AddDiagnostic(array, OpCode.InvalidFixedBuffer, Helpers.GetDisplayTypeName(array.ElementType));
                return this.GetTypeRef(this.Validator.UInt32Type);
            }
            // The element count is the product of all dimension lengths, so a 4×3 array has 12
            // elements. Zero or negative totals are rejected.
            int length = array.GetDimensionLength(0);
            for (suffix = 1; suffix < array.ArrayDim; suffix++)
            {
                length *= array.GetDimensionLength(suffix);
            }
            if (length <= 0)
            {
                this.Emitter.HasErrors = true;
                this.Validator.AddDiagnostic(array, OpCode.InvalidFixedBuffer, "<invalid dims>");
                return this.GetTypeRef(this.Validator.UInt32Type);
            }
            // The declaring type's Payload must already hold its TypeDefinitionHandle, so that
            // type has to be defined before this field's type is resolved.
            FieldSymbol declaration = (FieldSymbol) array.SourceElement;
            TypeDefinitionHandle buffer = (TypeDefinitionHandle) declaration.DeclaringType.Payload;
            // The nested type is named "<field>e__FixedBuffer" plus the first free number. Its
            // size is elementSize × length; for example, 12 Int32 elements give 48 bytes.
            string baseName = "<" + declaration.Name + ">e__FixedBuffer";
            suffix = 0;
            // For example, when "<buf>e__FixedBuffer0" already exists, the new type becomes
            // "<buf>e__FixedBuffer1".
            while (buffer.Definition.GetNestedClass(baseName + suffix.ToString(NumberFormatInfo.InvariantInfo)) != null)
            {
                suffix++;
            }
            // From here on, buffer refers to the new nested type, not to the declaring type.
            buffer = (TypeDefinitionHandle) buffer.AddNestedType(baseName + suffix.ToString(NumberFormatInfo.InvariantInfo));
            buffer.SetVisibility(MemberVisibility.Public, true);
            buffer.SetCategory(TypeCategory.Record);
            buffer.SetSealed(true);
            buffer.SetLayout(TypeLayout.Sequential);
            // Packing 1 makes the declared size exact, with no padding added.
            buffer.Definition.SetLayout(1, elementSize * length);
            IFieldBuilder field = buffer.AddField("FixedElementField", false);
            field.SetVisibility(MemberVisibility.Public);
            field.SetFieldType(this.Emitter.GetTypeRef(array.ElementType));
            return buffer;
        }
        /// <summary>
        /// Maps a model type to a metadata type handle, one branch per type kind. Most branches
        /// build a signature, wrap it in a TypeReferenceHandle and store that in type.Payload, so
        /// later lookups can reuse it; null results are not stored and the lookup is retried on the
        /// next call.
        /// </summary>
        public override ITypeScope GetTypeRef(TypeReference type)
        {
            TypeSignature signature;
            ITypeScope result;
            int index;
            string name, nameSpace;
            AssemblyRefBuilder assemblyRef;
            switch (type.Kind)
            {
                case TypeKind.Modified:
                {
                    // A subrange is recognised by its integer-range flag together with the absence
                    // of an explicit modifier type.
                    if (type.IsIntegerRange && (((ModifiedType) type).ModifierType == null))
                    {
                        // An integer subrange is emitted as its base type with an optional
                        // modifier that points to the range marker class. This keeps the signature
                        // compatible with the plain base type.
                        signature = new BranoMex.Prirara.PERWAPI.ModifiedType(this.ResolveType(((ModifiedType) type).ModActualType, false), ModifierKind.Optional, this.GetRangeMarkerClass(type.Low, type.High));
                    }
                    else
                    {
                        // Other modified types keep their declared optional or required kind and
                        // resolve the modifier type without fallback.
                        signature = new BranoMex.Prirara.PERWAPI.ModifiedType(this.ResolveType(((ModifiedType) type).ModActualType, false), (((ModifiedType) type).IsOptional ? ModifierKind.Optional : ModifierKind.Required), this.ResolveType(((ModifiedType) type).ModifierType, false) as MetaDataItem);
                    }
                    // A modifier that could not be resolved gets a reference built from its module
                    // string instead.
                    if ((((BranoMex.Prirara.PERWAPI.ModifiedType) signature).GetModifierClass() == null) && (((ModifiedType) type).ModifierType is UnresolvedTypeSymbol))
                    {
                        UnresolvedTypeSymbol unresolved = (UnresolvedTypeSymbol) ((ModifiedType) type).ModifierType;
                        // The assembly reference is shared by every unresolved modifier with the
                        // same module string.
                        assemblyRef = this.externalAssemblyRefs[unresolved.Module] as AssemblyRefBuilder;
                        if (assemblyRef == null)
                        {
                            AssemblyName assemblyName = new AssemblyName();
                            // The module string is parsed as a full assembly name with version,
                            // culture and key parts.
                            CodeGenerator.ParseAssemblyName(assemblyName, unresolved.Module);
                            assemblyRef = this.peFile.AddAssemblyRef(assemblyName.Name);
                            // A public key longer than 8 bytes is treated as a full key. Otherwise
                            // the 8-byte token is used if present.
                            if ((assemblyName.GetPublicKey() != null) && (assemblyName.GetPublicKey().Length > 8))
                            {
                                assemblyRef.SetPublicKey(assemblyName.GetPublicKey());
                            }
                            else if ((assemblyName.GetPublicKeyToken() != null) && (assemblyName.GetPublicKeyToken().Length > 0))
                            {
                                assemblyRef.SetPublicKeyToken(assemblyName.GetPublicKeyToken());
                            }
                            assemblyRef.SetCulture(assemblyName.CultureInfo.Name);
                            assemblyRef.SetVersion(assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);
                            this.externalAssemblyRefs.Add(unresolved.Module, assemblyRef);
                        }
                        // The full name is split at its last dot, so "N.S.T" gives namespace "N.S"
                        // and name "T".
                        nameSpace = unresolved.FullName;
                        if (nameSpace.IndexOf(".") == -1)
                        {
                            name = nameSpace;
                            nameSpace = "";
                        }
                        else
                        {
                            name = nameSpace.Substring(nameSpace.LastIndexOf(".") + 1);
                            nameSpace = nameSpace.Substring(0, nameSpace.LastIndexOf("."));
                        }
                        // Open generic names are added as value classes. All other unresolved
                        // modifiers are added as classes.
                        ValueTypeBuilder classRef = unresolved.IsOpenGeneric ? assemblyRef.AddValueClass(nameSpace, name) : assemblyRef.AddClass(nameSpace, name);
                        type.Payload = classRef;
                        ((BranoMex.Prirara.PERWAPI.ModifiedType) signature).SetModifierClass(classRef);
                    }
                    // If the modifier class still cannot be resolved, the type gets no reference
                    // and an error is reported.
                    if (((BranoMex.Prirara.PERWAPI.ModifiedType) signature).GetModifierClass() == null)
                    {
                        this.Validator.AddDiagnostic(type, OpCode.InvalidAttributeArgument, "");
                        this.Emitter.HasErrors = true;
                        return null;
                    }
                    // Reached only when the modifier class was resolved.
                    result = new TypeReferenceHandle(this, signature, type);
                    type.Payload = result;
                    return result;
                }
                case TypeKind.GenericParameter:
                {
                    IReference methodRef;
                    if (((GenericParameterSymbol) type).OwnerMethod != null)
                    {
                        // A method-owned parameter is read from the method definition when the
                        // method is defined here, and from the method signature otherwise.
                        methodRef = this.Emitter.GetMethodRef(((GenericParameterSymbol) type).OwnerMethod);
                        if (methodRef is MethodDefinitionNode)
                        {
                            // Method generic parameters come from the owning method's definition
                            // or signature. Type generic parameters come from the owning type.
                            signature = ((MethodDefinitionNode) methodRef).Method.GetGenericParameter(((GenericParameterSymbol) type).ParameterNo);
                        }
                        else
                        {
                            signature = ((MethodSignatureHandle) methodRef).Method.GetGenericParameter(((GenericParameterSymbol) type).ParameterNo);
                        }
                    }
                    else
                    {
                        // A type-owned parameter needs its owner to resolve to a metadata item;
                        // any other result gives no handle.
                        signature = this.ResolveType(((GenericParameterSymbol) type).OwnerType, false);
                        if (signature is MetaDataItem)
                        {
                            signature = ((MetaDataItem) signature).GetGenericParameter((uint) ((GenericParameterSymbol) type).ParameterNo);
                        }
                        else
                        {
                            signature = null;
                        }
                    }
                    if (signature != null)
                    {
                        result = new TypeReferenceHandle(this, signature, type);
                        type.Payload = result;
                        return result;
                    }
                    // Without a signature nothing is cached, so the next call tries again.
                    return null;
                }
                case TypeKind.GenericInstance:
                {
                    // A generic instance with no arguments is the generic type itself. Future
                    // types are an exception: if they have no element type, they are wrapped with
                    // the "future$" marker.
                    if ((type.GenericParameterCount == 0) && (type.GenInstType.GenericParameterCount == 0))
                    {
                        if (type.IsFuture)
                        {
                            if (((FutureType) type).ElementType != null)
                            {
                                // A future type with an element type resolves as that element
                                // type, and the future type itself gets no payload.
                                return this.GetTypeRef(((FutureType) type).ElementType);
                            }
                            signature = new BranoMex.Prirara.PERWAPI.ModifiedType(this.ResolveType(type.GenInstType, true), ModifierKind.Optional, this.GetMarkerClass("future$", true));
                            result = new TypeReferenceHandle(this, signature, type);
                            type.Payload = result;
                            return result;
                        }
                        // A plain generic type is delegated to the emitter, and nothing is stored
                        // on this instance type.
                        return this.Emitter.GetTypeRef(type.GenInstType);
                    }
                    if (type.IsNullable)
                    {
                        TypeReference definition = ((NullableType) type).GenInstType;
                        signature = this.ResolveType(definition, false);
                        // A Nullable definition that does not resolve to a metadata item gives
                        // null.
                        if ((signature == null) || !(signature is MetaDataItem))
                        {
                            return null;
                        }
                        MetaDataItem genericType = (MetaDataItem) signature;
                        TypeSignature[] nullableArguments = new TypeSignature[1];
                        // Nullable is instantiated with the resolved underlying type. A primitive
                        // falls back to its builtin signature.
                        nullableArguments[0] = this.ResolveType(((NullableType) type).UnderlyingType, true);
                        signature = genericType.Instantiate(nullableArguments);
                        result = new TypeReferenceHandle(this, (MetaDataItem) signature, type);
                        type.Payload = result;
                        return result;
                    }
                    // For other instances, the generic definition is resolved first and each
                    // argument is resolved with fallback, so a List of int gets
                    // PrimitiveType.Int32 as its argument rather than a type reference.
                    signature = this.ResolveType(type.GenInstType, false);
                    if ((signature == null) || !(signature is MetaDataItem))
                    {
                        return null;
                    }
                    TypeSignature[] arguments = new TypeSignature[type.GenInstParamCount];
                    for (index = 0; index < arguments.Length; index++)
                    {
                        arguments[index] = this.ResolveType(type.GetGenInstParam(index), true);
                    }
                    signature = ((MetaDataItem) signature).Instantiate(arguments);
                    // A future instance with an element type still returns the element type, even
                    // though the instantiation was already built.
                    if (type.IsFuture)
                    {
                        if (((FutureType) type).ElementType != null)
                        {
                            return this.GetTypeRef(((FutureType) type).ElementType);
                        }
                        signature = new BranoMex.Prirara.PERWAPI.ModifiedType(signature, ModifierKind.Optional, this.GetMarkerClass("future$", true));
                        result = new TypeReferenceHandle(this, signature, type);
                    }
                    else
                    {
                        result = new TypeReferenceHandle(this, (MetaDataItem) signature, type);
                    }
                    type.Payload = result;
                    return result;
                }
                // The pointee is resolved with fallback, so int* becomes a pointer to
                // PrimitiveType.Int32.
                case TypeKind.Pointer:
                    signature = new PointerSignature(this.ResolveType(type.SubType, true));
                    result = new TypeReferenceHandle(this, signature, type);
                    type.Payload = result;
                    return result;

                case TypeKind.Array:
                case TypeKind.MultiDimArray:
                {
                    // Arrays with a fixed size become fixed buffer types, cached like any other
                    // result.
                    if (type is BoundedArray)
                    {
                        result = this.CreateFixedBufferType((BoundedArray) type);
                        type.Payload = result;
                        return result;
                    }
                    // Any ArrayTypeBase and any one-dimensional type enter here; ArrayType values
                    // leave again unless they have rank 1 and no bounds.
                    if ((type is ArrayTypeBase) || (type.ArrayDim == 1))
                    {
                        // a simple array (array of T, an imported T[]) is a plain vector, with no marker of its shape
                        if (!(type is ArrayType) || type.ArrayDim == 1 && type.LowBounds == null && type.HighBounds == null)
                        {
                            signature = new VectorSignature(this.ResolveType(type.SubType, true));
                            result = new TypeReferenceHandle(this, signature, type);
                            type.Payload = result;
                            return result;
                        }
                    }
                    // An ArrayType that needs no nested array is written as a vector with its
                    // shape kept in a marker.
                    if ((type is ArrayType) && !CodeGenerator.NeedsNestedArray(type))
                    {
                        // A replacement type takes precedence; its handle is returned without
                        // caching on this type.
                        if (((ArrayType) type).ReplacementType != null)
                        {
                            return this.GetTypeRef(((ArrayType) type).ReplacementType);
                        }
                        // A single-dimension array type is emitted as a plain vector tagged with
                        // an optional marker class that records its rank and bounds.
                        signature = new BranoMex.Prirara.PERWAPI.ModifiedType(new VectorSignature(this.ResolveType(type.SubType, true)), ModifierKind.Optional, this.GetArrayMarkerClass((uint) type.ArrayDim, type.LowBounds, type.HighBounds));
                        result = new TypeReferenceHandle(this, signature, type);
                        type.Payload = result;
                        return result;
                    }
                    // Explicit high bounds or any non-zero low bound select the marker form below.
                    if (((type.HighBounds != null) && (type.HighBounds.Length > 0)) || CodeGenerator.HasNonZeroBounds(type.LowBounds))
                    {
                        if (((ArrayType) type).ReplacementType != null)
                        {
                            return this.GetTypeRef(((ArrayType) type).ReplacementType);
                        }
                        // The new array is filled with zeros, so rank 2 gives low bounds {0,0} in
                        // the signature.
                        int[] lowBounds = new int[type.ArrayDim];
                        // For arrays with non-zero or explicit bounds, the signature carries zero
                        // low bounds and no sizes. The real bounds are kept only in the marker
                        // class name.
                        signature = new BranoMex.Prirara.PERWAPI.ModifiedType(new BoundArraySignature(this.ResolveType(type.SubType, true), (uint) type.ArrayDim, lowBounds, new int[0]), ModifierKind.Optional, this.GetArrayMarkerClass((uint) type.ArrayDim, type.LowBounds, type.HighBounds));
                        result = new TypeReferenceHandle(this, signature, type);
                        type.Payload = result;
                        return result;
                    }
                    // The remaining arrays pass their rank and bound arrays straight into the
                    // signature, with no marker.
                    signature = new BoundArraySignature(this.ResolveType(type.SubType, true), (uint) type.ArrayDim, type.LowBounds, type.HighBounds);
                    result = new TypeReferenceHandle(this, signature, type);
                    type.Payload = result;
                    return result;
                }
                case TypeKind.ByRef:
                    // The referenced type is resolved with fallback, like pointers.
                    signature = new ByRefSignature(this.ResolveType(type.SubType, true));
                    result = new TypeReferenceHandle(this, signature, type);
                    type.Payload = result;
                    return result;

                case TypeKind.Dynamic:
                    // Dynamic types are written as Object.
                    return this.GetTypeRef(this.Validator.FObjectTypeDef);

                default:
                {
                    // Named types from other assemblies: the full name is split at the last dot
                    // into namespace and name.
                    name = type.FullName;
                    int dot = name.LastIndexOf('.');
                    if (dot == -1)
                    {
                        nameSpace = "";
                    }
                    else
                    {
                        nameSpace = name.Substring(0, dot);
                        name = name.Substring(dot + 1);
                    }
                    // Types from modules not listed in References have no assembly ref and resolve
                    // to null.
                    assemblyRef = (AssemblyRefBuilder) this.assemblyRefs[type.Module];
                    if (assemblyRef == null)
                    {
                        return null;
                    }
                    ValueTypeBuilder classRef;
                    // Nested types are reached through their resolved outer type. If the outer
                    // type cannot be resolved, this type yields null too.
                    TypeReference nestedIn = type.NestedIn;
                    if (nestedIn != null)
                    {
                        ValueTypeBuilder outer = this.ResolveType(nestedIn, false) as ValueTypeBuilder;
                        if (outer == null)
                        {
                            return null;
                        }
                        // Nested references are added under the resolved outer class, and value
                        // types are marked as such.
                        classRef = outer.AddNestedClass(name);
                        if (type.IsValueType)
                        {
                            classRef.MakeValueClass();
                        }
                    }
                    else if (type.IsValueType)
                    {
                        classRef = assemblyRef.AddValueClass(nameSpace, name);
                    }
                    else
                    {
                        // Reference classes are reused by namespace and name. Value classes are
                        // added on each call.
                        classRef = assemblyRef.GetClass(nameSpace, name);
                        if (classRef == null)
                        {
                            classRef = assemblyRef.AddClass(nameSpace, name);
                        }
                    }
                    // The handle is cached on the type so the same row is reused next time.
                    result = new TypeReferenceHandle(this, classRef, type);
                    type.Payload = result;
                    return result;
                }
            }
        }
        /// <summary>
        /// Returns this module's assembly row; it needs Start to have created peFile.
        /// </summary>
        public override object GetAssembly()
        {
            return this.peFile.GetThisAssembly();
        }
        public override object GetModule()
        {
            return this.peFile;
        }
        /// <summary>
        /// Handles the two debug switches here, matched by exact case, and passes every other name
        /// to the base class. The value must be a boxed bool, or the cast throws.
        /// </summary>
        public override void SetCompilationParameter(string parameterName, object value)
        {
            switch (parameterName)
            {
                case "DebugPDB":
                    this.debugPdb = (bool) value;
                    return;

                case "DebugMDB":
                    this.debugMdb = (bool) value;
                    return;
            }
            base.SetCompilationParameter(parameterName, value);
        }
        /// <summary>
        /// Stores read-only data as a static RVA field whose type is the sized value type for
        /// data.Length, so all blobs of equal length share one type. The field is named from the
        /// private class's field count before the add, so blob names keep growing in order.
        /// </summary>
        public override object CreateReadOnlyBlob(byte[] data)
        {
            ClassDefBuilder blobType = this.GetSizedValueType(data.Length);
            // Each blob gets a field named from the current field count, such as "$vt$f3". It is
            // static with RVA data, so the bytes are stored in the image.
            FieldDefBuilder field = this.GetPrivateImplementationClass().AddField("$vt$f" + this.GetPrivateImplementationClass().GetFields().Count, (TypeSignature) blobType);
            field.SetFieldFlags((FieldDefFlags.Static | FieldDefFlags.Assembly) | FieldDefFlags.HasFieldRVA);
            field.AddDataValue(new ByteArrayInitializer(data));
            return field;
        }
        public override ITypeScope CreateTypeLink(string name, ITypeScope type)
        {
            int dot = name.LastIndexOf('.');
            string nameSpace;
            if (dot == -1)
            {
                nameSpace = "";
            }
            else
            {
                nameSpace = name.Substring(0, dot);
                name = name.Substring(dot + 1);
            }
            TypeDefFlags flags = TypeDefFlags.Abstract | TypeDefFlags.Sealed;
            ClassDefBuilder link = this.peFile.AddClass(flags, nameSpace, name);
            // The private constructor just calls the first constructor of the base type. ldarg.0
            // is the only stack item, so the max stack is 1.
            MethodDef constructor = link.AddMethod(MethodDefFlags.Private | MethodDefFlags.HideBySig | MethodDefFlags.SpecialName | MethodDefFlags.RTSpecialName, MethodImplFlags.IL, ".ctor", this.ResolveType(this.Validator.VoidType, true), new ParameterTypeBuilder[0], false);
            CilWriter code = constructor.CreateInstructions();
            MethodList baseConstructors = new MethodList();
            // The first constructor found on Object is used as the base constructor call.
            this.Validator.FObjectTypeDef.GetConstructors(TypeFindMethodsMask.All, baseConstructors);
            code.LoadArg(0);
            code.MethInst(ILMethodRefCode.call, this.GetAttributeTypeRef(baseConstructors.GetItem(0)));
            code.Inst(ILCode.ret);
            constructor.SetMaxStack(1);
            // The single public field "@Alias" carries the linked type in its signature.
            link.AddField(FieldDefFlags.Public, "@Alias", ResolveType(type, true));
            return new TypeReferenceHandle(this, link, null);
        }
        /// <summary>
        /// Builds one assembly reference row per configured reference and copies its version,
        /// flags, hash, culture, key and token onto it. It records in assemblyRefs which names
        /// exist for GetTypeRef, and it returns true in every case.
        /// </summary>
        private bool AddAssemblyReferences()
        {
            this.assemblyRefs = new Hashtable();
            for (int index = 0; index < this.References.Count; index++)
            {
                BranoMex.Prirara.Output.DotNet.CompileReference reference = this.References[index];
                AssemblyRefBuilder assemblyRef = this.peFile.AddAssemblyRef(reference.Name);
                try
                {
                    // Hashtable.Add throws on a repeated name. That reference is then skipped, so
                    // settings from the first one stand.
                    this.assemblyRefs.Add(reference.Name, assemblyRef);
                }
                catch
                {
                    continue;
                }
                ushort[] version = reference.Version;
                // An all-zero version is treated as absent and left unset.
                if (((version != null) && (version.Length == 4)) && ((version[0] != 0) || (version[1] != 0) || (version[2] != 0) || (version[3] != 0)))
                {
                    assemblyRef.SetVersion(version[0], version[1], version[2], version[3]);
                }
                // IgnoreVersion ORs an extra flag bit into the reference's existing flags.
                if (reference.IgnoreVersion)
                {
                    assemblyRef.SetFlags(assemblyRef.GetFlags() | 0x100);
                }
                byte[] data = reference.Hash;
                if ((data != null) && (data.Length != 0))
                {
                    assemblyRef.SetHash(data);
                }
                // The culture is set only when the locale is not the empty string.
                if (reference.Locale != "")
                {
                    assemblyRef.SetCulture(reference.Locale);
                }
                data = reference.PublicKey;
                if ((data != null) && (data.Length != 0))
                {
                    assemblyRef.SetPublicKey(data);
                }
                data = reference.PublicKeyToken;
                if ((data != null) && (data.Length != 0))
                {
                    assemblyRef.SetPublicKeyToken(data);
                }
                // A reference with no key or token, or with no version, counts as unsigned.
                // Signing the output then fails with UnsignedReference.
                if ((((reference.PublicKeyToken == null) || (reference.PublicKeyToken.Length == 0)) && ((reference.PublicKey == null) || (reference.PublicKey.Length == 0))) || (reference.Version == null))
                {
                    this.hasUnsignedReferences = true;
                }
            }
            return true;
        }
        /// <summary>
        /// Embeds each language-neutral resource under its name and visibility; it returns true in
        /// every case.
        /// </summary>
        private bool AddResources()
        {
            for (int index = 0; index < this.Resources.Count; index++)
            {
                BranoMex.Prirara.Output.AbstractOutput.Resource resource = this.Resources[index];
                // Resources with a language go to satellite assemblies. Only neutral ones are
                // embedded here.
                if (resource.Language == null)
                {
                    this.peFile.AddResource(resource.Name, resource.Data, resource.Public);
                }
            }
            return true;
        }
        /// <summary>
        /// Sets up everything that code generation needs: symbol choice, the output stream, the PE
        /// file with its name and flags, symbol files, a default version, assembly references and
        /// resources, then calls OnAfterStart. It returns false when the output cannot be created
        /// or a preparation step fails.
        /// </summary>
        private bool Start()
        {
            // Mono uses the MDB switch and the Microsoft runtime uses the PDB switch to decide
            // whether symbols are written.
            if (CodeGenerator.IsMono())
            {
                this.emitSymbols = this.debugMdb;
            }
            else
            {
                this.emitSymbols = this.debugPdb;
            }
            string name;
            // An empty output assembly name falls back to "DefaultAssembly".
            if (this.OutputAssemblyName == "")
            {
                name = "DefaultAssembly";
            }
            else
            {
                name = this.OutputAssemblyName;
            }
            try
            {
                // The output is created and truncated before anything else. Generate deletes it
                // again if errors occur.
                this.outputStream = new FileStream(this.Emitter.OutputName, FileMode.Create, FileAccess.ReadWrite);
            }
            catch
            {
                this.Validator.AddDiagnostic(null, OpCode.CannotCreateOutputFile, this.Emitter.OutputName);
                return false;
            }
            // When preparation fails the stream stays open; Dispose or Generate's finally block
            // closes it.
            if (!this.PrepareAssembly(name))
            {
                return false;
            }
            // The PE file gets the assembly name and its file name gains ".dll" or ".exe", so
            // "App" becomes "App.dll" for a library.
            this.peFile = new PEFile(name, name);
            if (this.Emitter.IsLibrary)
            {
                this.peFile.FileName = this.peFile.FileName + ".dll";
            }
            else
            {
                this.peFile.FileName = this.peFile.FileName + ".exe";
            }
            this.peFile.SetRuntimeVersion(this.RuntimeVersion);
            this.peFile.SetIsDll(this.Emitter.IsLibrary);
            // From here on the PE file writes to the stream that was just created.
            this.peFile.SetOutputStream(this.outputStream);
            try
            {
                // Old symbol files are deleted first, so stale debug data cannot sit beside a new
                // assembly.
                string symbolFile = Path.ChangeExtension(this.Emitter.OutputName, "pdb");
                if (File.Exists(symbolFile))
                {
                    File.Delete(symbolFile);
                }
                // The MDB name keeps the full output name, so "App.exe" gives "App.exe.mdb", while
                // the PDB replaces the extension to give "App.pdb".
                symbolFile = this.Emitter.OutputName + ".mdb";
                if (File.Exists(symbolFile))
                {
                    File.Delete(symbolFile);
                }
            }
            catch
            {
                this.Validator.AddDiagnostic(null, OpCode.CannotDeleteSymbolFile, "");
                this.Emitter.HasErrors = true;
            }
            if (this.emitSymbols)
            {
                string symbolFile = this.Emitter.OutputName;
                if (!CodeGenerator.IsMono())
                {
                    symbolFile = Path.ChangeExtension(this.Emitter.OutputName, "pdb");
                }
                else
                {
                    symbolFile = symbolFile + ".mdb";
                    try
                    {
                        // On Mono the symbol writer assembly must load. If it does not, a
                        // rejection is added and symbols are turned off, but HasErrors is not set.
                        Assembly.Load("Mono.CompilerServices.SymbolWriter, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                    }
                    catch
                    {
                        this.Validator.AddRejection(null, OpCode.MonoSymbolWriterMissing, "");
                        this.emitSymbols = false;
                    }
                }
                // If no symbol writer is available, the build still continues without symbols but
                // is marked as failed.
                if (!SymbolWriterCheck.IsAvailable())
                {
                    this.Validator.AddDiagnostic(null, OpCode.SymbolWriterUnavailable, SymbolWriterCheck.GetErrorMessage());
                    this.Emitter.HasErrors = true;
                    this.emitSymbols = false;
                }
                if (this.emitSymbols)
                {
                    // The MDB switch is passed along so the PE file knows which symbol writer to
                    // use.
                    this.peFile.SetSymbolFile(symbolFile, this.debugMdb);
                }
            }
            // Signatures cached from an earlier compilation must not leak into this PE file.
            SignatureCache.Clear();
            ushort[] defaultVersion = new ushort[] { 1, 0, 0, 0 };
            this.AssemblyVersion = defaultVersion;
            this.assemblyDef = this.peFile.GetThisAssembly();
            if (!this.AddAssemblyReferences())
            {
                return false;
            }
            if (!this.AddResources())
            {
                return false;
            }
            // Subclasses add their own setup in OnAfterStart, after references and resources
            // exist.
            this.OnAfterStart();
            return true;
        }
        /// <summary>
        /// Entry point for one module. It must run before any type, attribute or code is generated,
        /// because it creates peFile and the validator link.
        /// </summary>
        public override bool Begin(ModuleEmitter emitter)
        {
            this.Emitter = emitter;
            // The error flag is reset per module, because every later step checks it.
            this.Emitter.HasErrors = false;
            // The emitter's project serves as the validator for diagnostics and well-known types.
            this.Validator = this.Emitter.Project;
            if (!this.Start())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Converts a constant value into an attribute constant for metadata, or returns null for
        /// kinds it cannot convert. An enum-kind value is first replaced by the type code of its
        /// underlying type; without one it falls back to a signed 32-bit value.
        /// </summary>
        internal static AttributeConstant CreateMarshalDescriptor(ConstantValue value)
        {
            AttributeConstant result;
            int typeCode = value.Kind;
            // Enum constants are encoded by their underlying type's code, so an enum with a byte
            // base is written as an unsigned byte.
            if ((typeCode == 0xcb) && ((value.DeclaredType != null) && (value.DeclaredType.SubType != null)))
            {
                typeCode = value.DeclaredType.SubType.TypeCode;
            }
            switch (typeCode)
            {
                case 0xcb:
                    result = new SignedIntConstant(value.AsInt32);
                    break;

                // Code 0, which ResolveType maps to Void, is written as a null constant.
                case 0:
                    result = new NullConstantValue();
                    break;

                // Unsigned codes 4, 6, 8, 10 and 0x10 become unsigned constants, and signed codes
                // 3, 5, 7, 9 and 15 become signed ones of the matching width.
                case 4:
                    result = new UnsignedIntConstant(value.AsByte);
                    break;

                case 3:
                    result = new SignedIntConstant(value.AsSByte);
                    break;

                case 6:
                    result = new UnsignedIntConstant(value.AsUInt16);
                    break;

                case 5:
                    result = new SignedIntConstant(value.AsInt16);
                    break;

                case 8:
                    result = new UnsignedIntConstant(value.AsUInt32);
                    break;

                case 7:
                    result = new SignedIntConstant(value.AsInt32);
                    break;

                case 10:
                case 0x10:
                    result = new UnsignedIntConstant(value.AsUInt64);
                    break;

                case 9:
                case 15:
                    result = new SignedIntConstant(value.AsInt64);
                    break;

                case 11:
                    result = new SingleConstant(value.AsSingle);
                    break;

                case 12:
                    result = new DoubleConstant(value.AsDouble);
                    break;

                case 13:
                    result = new StringConstantValue(value.AsString);
                    break;

                case 2:
                    result = new CharConstant(value.AsChar);
                    break;

                case 1:
                    result = new BooleanConstant(value.AsBoolean);
                    break;

                case 0xca:
                {
                    // Array elements are converted recursively. One unsupported element makes the
                    // whole array null.
                    AttributeConstant[] elements = new AttributeConstant[value.GetArrayLength()];
                    for (int index = 0; index < value.GetArrayLength(); index++)
                    {
                        elements[index] = CreateMarshalDescriptor(value.AsArray[index]);
                        if (elements[index] == null)
                        {
                            return null;
                        }
                    }
                    result = new ArrayConstantValue(elements);
                    break;
                }
                default:
                    result = null;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Converts .ico file bytes into Win32 icon resources: a group-icon directory of type 14
        /// and one type 3 resource per image. Reading uses the file's 6-byte header and 16-byte
        /// entries, while the written directory uses 14-byte entries. Any read error becomes an
        /// InvalidIconFile diagnostic and sets HasErrors.
        /// </summary>
        private void AddIconResource(byte[] data)
        {
            try
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(data));
                BinaryWriter writer = new BinaryWriter(new MemoryStream());
                // The reserved field of the file header is read and dropped.
                reader.ReadUInt16();
                // The rewritten header keeps reserved = 0 and type = 1 (icon), followed by the
                // same entry count.
                writer.Write((ushort) 0);
                // The file's type field is skipped and replaced by the value 1.
                reader.ReadUInt16();
                writer.Write((ushort) 1);
                ushort count = reader.ReadUInt16();
                writer.Write(count);
                // A count of 0 gives an empty directory and no image resources, but the group
                // resource is still added.
                IconDirectoryEntry[] entries = new IconDirectoryEntry[count];
                for (int index = 0; index < entries.Length; index++)
                {
                    entries[index] = new IconDirectoryEntry();
                    entries[index].Width = reader.ReadByte();
                    entries[index].Height = reader.ReadByte();
                    entries[index].ColorCount = reader.ReadByte();
                    entries[index].Reserved = reader.ReadByte();
                    entries[index].Planes = reader.ReadUInt16();
                    entries[index].BitCount = reader.ReadUInt16();
                    entries[index].Size = reader.ReadUInt32();
                    // The offset is kept only so the image bytes can be found later; it is not
                    // written out.
                    entries[index].Offset = reader.ReadUInt32();
                }
                int readIndex = 0;
                while (readIndex < entries.Length)
                {
                    // Image data is read from each entry's file offset. A truncated file makes a
                    // read throw, and the catch reports it as an invalid icon file.
                    reader.BaseStream.Position = entries[readIndex].Offset;
                    entries[readIndex].Data = new byte[entries[readIndex].Size];
                    reader.BaseStream.Read(entries[readIndex].Data, 0, (int) entries[readIndex].Size);
                    readIndex++;
                }
                for (int writeIndex = 0; writeIndex < entries.Length; writeIndex++)
                {
                    writer.Write(entries[writeIndex].Width);
                    writer.Write(entries[writeIndex].Height);
                    writer.Write(entries[writeIndex].ColorCount);
                    writer.Write(entries[writeIndex].Reserved);
                    writer.Write(entries[writeIndex].Planes);
                    writer.Write(entries[writeIndex].BitCount);
                    writer.Write(entries[writeIndex].Size);
                    // In the group-icon directory, each entry's 4-byte file offset is replaced by
                    // a 2-byte resource id. Ids run 1..n and must match the icon resources added
                    // below with the same numbers.
                    writer.Write((ushort) (writeIndex + 1));
                }
                writer.Flush();
                // Resource type 14 is the group-icon directory and type 3 is a single icon image.
                // The leading "\0" marks a numeric id rather than a string name.
                this.AddWin32Resource("\0" + "14", "\0" + "0", 0, ((MemoryStream) writer.BaseStream).ToArray());
                // For example, a file with three images gives icon resources with ids 1, 2 and 3,
                // matching the directory entries above.
                for (int iconIndex = 0; iconIndex < entries.Length; iconIndex++)
                {
                    this.AddWin32Resource("\0" + "3", "\0" + (iconIndex + 1).ToString(NumberFormatInfo.InvariantInfo), 0, entries[iconIndex].Data);
                }
            }
            catch
            {
                this.Validator.AddDiagnostic(null, OpCode.InvalidIconFile, "");
                this.Emitter.HasErrors = true;
            }
        }
        /// <summary>
        /// Builds the version resource from versions and the stored assembly info strings, adds the
        /// icon, and then copies in any .res files. Generate calls it after attributes have been
        /// processed, because it reads the fields those attributes filled.
        /// </summary>
        private void AddWin32Resources()
        {
            VersionResource version = new VersionResource();
            version.Flags = 0;
            version.IsDll = this.Emitter.IsLibrary;
            bool fileVersionSet = false;
            // A non-zero version override sets both file and product versions. Otherwise the
            // assembly version is used.
            if (this.VersionOverride != null)
            {
                if (((this.VersionOverride[0] != 0) || (this.VersionOverride[1] != 0)) || ((this.VersionOverride[2] != 0) || (this.VersionOverride[3] != 0)))
                {
                    version.FileMajor = this.VersionOverride[0];
                    version.FileMinor = this.VersionOverride[1];
                    version.FileRevision = this.VersionOverride[3];
                    version.FileBuild = this.VersionOverride[2];
                    version.ProductMajor = this.VersionOverride[0];
                    version.ProductMinor = this.VersionOverride[1];
                    version.ProductRevision = this.VersionOverride[3];
                    version.ProductBuild = this.VersionOverride[2];
                    fileVersionSet = true;
                }
            }
            if (!fileVersionSet)
            {
                // Without an override, the assembly version from Start or from the version
                // attribute is used.
                version.FileMajor = this.AssemblyVersion[0];
                version.FileMinor = this.AssemblyVersion[1];
                version.FileRevision = this.AssemblyVersion[3];
                version.FileBuild = this.AssemblyVersion[2];
                version.ProductMajor = this.AssemblyVersion[0];
                version.ProductMinor = this.AssemblyVersion[1];
                version.ProductRevision = this.AssemblyVersion[3];
                version.ProductBuild = this.AssemblyVersion[2];
            }
            bool explicitFileVersion = false;
            // An explicit file version replaces only the file fields, and product stays as set
            // above.
            if (this.FileVersion != null)
            {
                if ((this.FileVersion[0] != 0) || ((this.FileVersion[1] != 0) || ((this.FileVersion[2] != 0) || (this.FileVersion[3] != 0))))
                {
                    version.FileMajor = this.FileVersion[0];
                    version.FileMinor = this.FileVersion[1];
                    version.FileRevision = this.FileVersion[3];
                    version.FileBuild = this.FileVersion[2];
                    explicitFileVersion = true;
                }
            }
            if (!explicitFileVersion)
            {
                try
                {
                    // The AssemblyFileVersion text is used only when no explicit file version
                    // exists and it parses to non-zero. Parse errors are ignored.
                    ushort[] parsed = Helpers.ParseVersion(this.fileVersionText);
                    if (((parsed[0] != 0) || (parsed[1] != 0)) || ((parsed[2] != 0) || (parsed[3] != 0)))
                    {
                        // The parsed text is also stored in FileVersion, so it replaces the
                        // field's old value.
                        this.FileVersion = parsed;
                        version.FileMajor = this.FileVersion[0];
                        version.FileMinor = this.FileVersion[1];
                        version.FileRevision = this.FileVersion[3];
                        version.FileBuild = this.FileVersion[2];
                    }
                }
                catch
                {
                }
            }
            version.SetString("ProductVersion", string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { version.ProductMajor, version.ProductMinor, version.ProductBuild, version.ProductRevision }));
            version.SetString("FileVersion", string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { version.FileMajor, version.FileMinor, version.FileBuild, version.FileRevision }));
            if (this.company != null)
            {
                version.SetString("CompanyName", this.company);
            }
            if (this.description != null)
            {
                version.SetString("FileDescription", this.description);
            }
            if (this.copyright != null)
            {
                version.SetString("LegalCopyright", this.copyright);
            }
            if (this.trademark != null)
            {
                version.SetString("LegalTrademarks", this.trademark);
            }
            if (this.product != null)
            {
                version.SetString("ProductName", this.product);
            }
            if (this.title != null)
            {
                version.SetString("Title", this.title);
            }
            // The icon is added before the version resource, and both come before any .res files.
            if (this.IconData != null)
            {
                this.AddIconResource(this.IconData);
            }
            // Type 16 with id 1 is the version resource. A second resource with the same type,
            // name and language is reported as a duplicate by AddWin32Resource.
            this.AddWin32Resource("\0" + "16", "\0" + "1", 0, version.ToBytes());
            // .res files are read last, so an entry with the same type, name and language as the
            // icon or version resource is reported as a duplicate.
            if (this.Win32ResourceFiles != null)
            {
                for (int index = 0; index < this.Win32ResourceFiles.Length; index++)
                {
                    this.AddResFile(this.Win32ResourceFiles[index]);
                }
            }
        }
        /// <summary>
        /// Copies every entry of a compiled .res file into the Win32 resource tree. A missing file
        /// and a read failure give different diagnostics, and both set HasErrors.
        /// </summary>
        private void AddResFile(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    this.Validator.AddDiagnostic(null, OpCode.ResourceFileNotFound, fileName);
                    this.Emitter.HasErrors = true;
                }
                else
                {
                    // The file is opened read-only with read sharing and closed when the using
                    // block ends.
                    using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        ResFileReader reader = new ResFileReader(stream);
                        for (int index = 0; index < reader.Count; index++)
                        {
                            ResFileEntry entry = reader[index];
                            this.AddWin32Resource(entry.Type, entry.Name, entry.Language, entry.Data);
                        }
                    }
                }
            }
            catch
            {
                this.Emitter.HasErrors = true;
                this.Validator.AddDiagnostic(null, OpCode.InvalidResourceFile, fileName);
            }
        }
        /// <summary>
        /// Inserts data at type, then name, then language in the PE file's three-level resource
        /// tree. For example, the version resource is stored under "\0"+"16", then "\0"+"1", then
        /// language 0.
        /// </summary>
        private void AddWin32Resource(string type, string name, int language, byte[] data)
        {
            Win32ResourceNode node = FindResourceNode(this.peFile.Win32Resources, type, true);
            node = FindResourceNode((Win32ResourceDirectory) node, name, true);
            // The language node is looked up without creating it. If it already exists, the same
            // type/name/language was added twice, and the first data is kept.
            Win32ResourceNode languageNode = FindResourceNode((Win32ResourceDirectory) node, "\0" + language.ToString(NumberFormatInfo.InvariantInfo), false);
            if (languageNode != null)
            {
                this.Validator.AddDiagnostic(null, OpCode.DuplicateResource, FormatResourceName(type) + "\\" + FormatResourceName(name) + "\\" + language.ToString(NumberFormatInfo.InvariantInfo));
                this.Emitter.HasErrors = true;
            }
            else
            {
                // The language level holds a data node, not a directory, with the language number
                // as its id.
                languageNode = new Win32ResourceData();
                ((Win32ResourceDirectory) node).Add(languageNode);
                languageNode.Id = language;
                ((Win32ResourceData) languageNode).Data = data;
            }
        }
        /// <summary>
        /// Formats a resource type or name for diagnostics.
        /// </summary>
        private static string FormatResourceName(string name)
        {
            // Strips the "\0" id marker for display, so "\0" + "3" prints as "3". An empty name
            // would throw here.
            if (name.Substring(0, 1) == "\0")
            {
                return name.Substring(1);
            }
            return name;
        }
        /// <summary>
        /// Finds a child of a resource directory by numeric id or string name, and adds a new
        /// directory node when create is true. A null or empty name gives null in every case.
        /// </summary>
        private static Win32ResourceNode FindResourceNode(Win32ResourceDirectory directory, string name, bool create)
        {
            if ((name == null) || (name == ""))
            {
                return null;
            }
            Win32ResourceNode node;
            int index;
            // A name that starts with "\0" is a numeric id whose digits follow, such as "\0" +
            // "16" for 16. Any other name is matched as a string. Only nodes without a string name
            // can match an id.
            if (name[0] == '\0')
            {
                // The digits after the marker must parse as an int, or int.Parse throws.
                int id = int.Parse(name.Substring(1), NumberFormatInfo.InvariantInfo);
                index = 0;
                while (index < directory.GetCount())
                {
                    node = directory[index];
                    if ((node.Name == null) && (node.Id == id))
                    {
                        return node;
                    }
                    index++;
                }
            }
            else
            {
                index = 0;
                while (index < directory.GetCount())
                {
                    node = directory[index];
                    // String names are compared exactly, with case.
                    if (node.Name == name)
                    {
                        return node;
                    }
                    index++;
                }
            }
            // With create false, a missing node yields null. AddWin32Resource relies on this to
            // detect duplicates at the language level.
            if (create)
            {
                // Created nodes are always directories; data nodes are added only by
                // AddWin32Resource.
                node = new Win32ResourceDirectory();
            }
            else
            {
                return null;
            }
            if (name[0] == '\0')
            {
                node.Id = int.Parse(name.Substring(1), NumberFormatInfo.InvariantInfo);
            }
            else
            {
                node.Name = name;
            }
            directory.Add(node);
            return node;
        }
        /// <summary>
        /// Writes the PE image and signs it. Nothing is written when HasErrors is already set; a
        /// COM failure while writing is reported and ends the method before signing.
        /// </summary>
        private void WriteOutput()
        {
            // OnWrite runs before the subsystem is chosen and before the image is written.
            this.OnWrite();
            if (this.Emitter.IsDebug)
            {
                // The subsystem is chosen from Emitter.IsDebug.
                this.peFile.SetSubSystem(StringKind.WindowsGui);
            }
            else
            {
                this.peFile.SetSubSystem(StringKind.WindowsConsole);
            }
            // The image is written only when no error was reported, and symbols are written
            // together with it.
            if (!this.Emitter.HasErrors)
            {
                try
                {
                    // Symbols are written only when emitSymbols is still true after Start.
                    this.peFile.WritePEFile(this.emitSymbols);
                }
                catch (COMException exception)
                {
                    // COM write failures are reported with their HRESULT in hex. Other exceptions
                    // without a COM inner exception propagate.
                    this.Validator.AddDiagnostic(null, OpCode.WriteFailed, exception.ErrorCode.ToString("x", NumberFormatInfo.InvariantInfo) + " " + exception.Message);
                    this.Emitter.HasErrors = true;
                    return;
                }
                catch (Exception exception2)
                {
                    if (exception2.InnerException is COMException)
                    {
                        this.Validator.AddDiagnostic(null, OpCode.WriteFailed, ((COMException) exception2.InnerException).ErrorCode.ToString("x", NumberFormatInfo.InvariantInfo) + " " + exception2.Message);
                        this.Emitter.HasErrors = true;
                        return;
                    }
                    // Other exceptions are rethrown; Generate's finally block still closes the
                    // stream and cleans up.
                    throw;
                }
                // The stream is closed before signing, because signing reopens the file by path.
                this.outputStream.Close();
                this.outputStream = null;
                // With a key container, the file is first verified against it, and the key file is
                // tried if that fails. A key file, when present, then signs the file again. Delay
                // signing skips all of this.
                if ((this.KeyPair != null) && !this.DelaySign)
                {
                    if ((this.KeyName != null) && (this.KeyName != ""))
                    {
                        try
                        {
                            // When verification succeeds, the key file step below still runs if a
                            // key file is set.
                            StrongNameKeys.VerifyAssembly(this.Validator, this.Emitter.OutputName, this.KeyName);
                        }
                        catch
                        {
                            if ((this.KeyFile != null) && (this.KeyFile != ""))
                            {
                                try
                                {
                                    StrongNameKeys.SignAssembly(this.Validator, this.Emitter.OutputName, this.KeyFile);
                                }
                                catch
                                {
                                    this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                                    this.Emitter.HasErrors = true;
                                    return;
                                }
                            }
                            else
                            {
                                this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                                this.Emitter.HasErrors = true;
                                return;
                            }
                        }
                    }
                    // This runs after a successful verification as well as after the fallback, so
                    // a set key file can sign the file twice.
                    if ((this.KeyFile != null) && (this.KeyFile != ""))
                    {
                        try
                        {
                            StrongNameKeys.SignAssembly(this.Validator, this.Emitter.OutputName, this.KeyFile);
                        }
                        catch
                        {
                            this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                            this.Emitter.HasErrors = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one resource-only DLL per distinct language into a subfolder named after the
        /// language. Each satellite takes the main assembly's version, key and header flags and is
        /// signed the same way as the main image; the first failure stops the remaining languages.
        /// </summary>
        private void WriteSatelliteAssemblies()
        {
            StringCollection languages = new StringCollection();
            int index;
            // Languages are lowercased so that "de-DE" and "de-de" produce a single satellite.
            for (index = this.Resources.Count - 1; index >= 0; index--)
            {
                BranoMex.Prirara.Output.AbstractOutput.Resource resource = this.Resources[index];
                if (resource.Language != null)
                {
                    resource.Language = resource.Language.ToLowerInvariant();
                    if (languages.IndexOf(resource.Language) == -1)
                    {
                        languages.Add(resource.Language);
                    }
                }
            }
            string outputDirectory = Path.GetDirectoryName(this.Emitter.OutputName);
            // Languages are processed from the end of the list back to the start.
            for (int languageIndex = languages.Count - 1; languageIndex >= 0; languageIndex--)
            {
                // For example, language "de" and assembly "App" give
                // <outdir>/de/App.resources.dll.
                string satelliteName = Path.Combine(Path.Combine(outputDirectory, languages[languageIndex]), this.assemblyDef.GetName() + ".resources.dll");
                try
                {
                    // The language folder is created when missing; a failure here is caught below
                    // like any other.
                    Directory.CreateDirectory(Path.GetDirectoryName(satelliteName));
                    PEFile file;
                    // The using block closes the stream before signing, which reopens the file by
                    // path.
                    using (FileStream stream = new FileStream(satelliteName, FileMode.Create, FileAccess.Write))
                    {
                        // The satellite's assembly and module are both named
                        // "<assembly>.resources".
                        file = new PEFile(this.assemblyDef.GetName() + ".resources", this.assemblyDef.GetName() + ".resources");
                        file.SetRuntimeVersion(this.RuntimeVersion);
                        file.SetIsDll(true);
                        file.SetOutputStream(stream);
                        // Only resources whose lowercased language matches are added, in reverse
                        // list order.
                        for (int resourceIndex = this.Resources.Count - 1; resourceIndex >= 0; resourceIndex--)
                        {
                            BranoMex.Prirara.Output.AbstractOutput.Resource resource = this.Resources[resourceIndex];
                            if ((resource.Language != null) && (resource.Language == languages[languageIndex]))
                            {
                                file.AddResource(resource.Name, resource.Data, resource.Public);
                            }
                        }
                        file.SetCorFlags(this.corFlags);
                        // The satellite carries the main assembly's version and key, with the
                        // language as its culture.
                        file.GetThisAssembly().SetVersionInfo(this.AssemblyVersion[0], this.AssemblyVersion[1], this.AssemblyVersion[2], this.AssemblyVersion[3], this.KeyPair, this.strongNameFlags, languages[languageIndex]);
                        file.SetSubSystem(StringKind.WindowsConsole);
                        if ((this.KeyPair != null) && (this.KeyPair.Length != 0))
                        {
                            this.assemblyDef.AddAssemblyFlags(AssemblyAttributeFlags.PublicKey);
                            // The key blob holds the key's bit length as a 32-bit integer at byte
                            // offset 24. Dividing by 8 gives the signature size in bytes, so a
                            // 1024-bit key reserves 128 bytes.
                            int keySize = BitConverter.ToInt32(this.KeyPair, 0x18) / 8;
                            file.SetStrongNameSize(keySize);
                        }
                        switch (this.Platform)
                        {
                            case DotNetMode.ia64:
                                file.SetMachine(MachineType.IA64);
                                break;

                            case DotNetMode.x64:
                                file.SetMachine(MachineType.AMD64);
                                break;

                            default:
                                file.SetMachine(MachineType.I386);
                                break;
                        }
                        // Satellites are written without symbols.
                        file.WritePEFile(false);
                    }
                    if ((this.KeyPair != null) && !this.DelaySign)
                    {
                        if ((this.KeyName != null) && (this.KeyName != ""))
                        {
                            try
                            {
                                StrongNameKeys.VerifyAssembly(this.Validator, satelliteName, this.KeyName);
                            }
                            catch
                            {
                                if ((this.KeyFile != null) && (this.KeyFile != ""))
                                {
                                    try
                                    {
                                        StrongNameKeys.SignAssembly(this.Validator, satelliteName, this.KeyFile);
                                    }
                                    catch
                                    {
                                        this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                                        this.Emitter.HasErrors = true;
                                        // This break leaves the language loop, so no later
                                        // satellites are written or signed.
                                        break;
                                    }
                                }
                                else
                                {
                                    this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                                    this.Emitter.HasErrors = true;
                                    break;
                                }
                            }
                        }
                        if ((this.KeyFile != null) && (this.KeyFile != ""))
                        {
                            try
                            {
                                StrongNameKeys.SignAssembly(this.Validator, satelliteName, this.KeyFile);
                            }
                            catch
                            {
                                this.Validator.AddDiagnostic(null, OpCode.SigningFailed, "");
                                this.Emitter.HasErrors = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    this.Validator.AddDiagnostic(null, OpCode.CannotCreateOutputFile, satelliteName);
                    this.Emitter.HasErrors = true;
                    // On any failure, the remaining languages are not processed.
                    break;
                }
            }
        }
        /// <summary>
        /// Empty hooks for subclasses: OnGenerate runs first in Generate, OnWrite first in
        /// WriteOutput, and OnAfterStart last in a successful Start.
        /// </summary>
        protected virtual void OnGenerate()
        {
        }
        protected virtual void OnWrite()
        {
        }
        protected virtual void OnAfterStart()
        {
        }
        /// <summary>
        /// Finishes the module after all code and attributes are generated: it settles the version,
        /// loads the key, sets strong-name, machine and header flags, adds Win32 resources, writes
        /// the image and satellites, and returns true only when no error was reported. The finally
        /// block always runs Cleanup, closes the stream and deletes the output when HasErrors is
        /// set.
        /// </summary>
        public override bool Generate()
        {
            this.OnGenerate();
            try
            {
                byte[] ownToken;
                byte[] publicKeyToken;
                // Only a four-part override with some non-zero part replaces the assembly version.
                if ((this.VersionOverride != null) && (this.VersionOverride.Length == 4))
                {
                    if ((this.VersionOverride[0] != 0) || (this.VersionOverride[1] != 0) || (this.VersionOverride[2] != 0) || (this.VersionOverride[3] != 0))
                    {
                        this.AssemblyVersion = this.VersionOverride;
                    }
                }
                // The key pair is cleared first, so a key from an earlier run is not reused.
                this.KeyPair = null;
                if ((this.KeyName != null) && (this.KeyName != ""))
                {
                    try
                    {
                        // A key container is tried first, and the key file is used only if loading
                        // it throws.
                        this.KeyPair = StrongNameKeys.LoadKeyPair(this.Validator, this.KeyName);
                    }
                    catch
                    {
                        if ((this.KeyFile != null) && (this.KeyFile != ""))
                        {
                            try
                            {
                                // From the key file only the public key blob is read here; signing
                                // with the file happens after writing.
                                this.KeyPair = StrongNameKeys.GetPublicKeyBlob(this.Validator, this.KeyFile);
                            }
                            catch
                            {
                                this.Validator.AddDiagnostic(null, OpCode.KeyLoadFailed, "");
                                this.Emitter.HasErrors = true;
                            }
                        }
                        else
                        {
                            this.Validator.AddDiagnostic(null, OpCode.KeyLoadFailed, "");
                            this.Emitter.HasErrors = true;
                        }
                    }
                }
                else if ((this.KeyFile != null) && (this.KeyFile != ""))
                {
                    try
                    {
                        this.KeyPair = StrongNameKeys.GetPublicKeyBlob(this.Validator, this.KeyFile);
                    }
                    catch
                    {
                        this.Validator.AddDiagnostic(null, OpCode.KeyLoadFailed, "");
                        this.Emitter.HasErrors = true;
                    }
                }
                ownToken = this.GetType().Assembly.GetName().GetPublicKeyToken();
                if ((ownToken == null) || (ownToken[0] != 0x3d) || (ownToken[1] != 0xf3) || (ownToken[2] != 0xca) || (ownToken[3] != 0xd1) || (ownToken[4] != 0xb7) || (ownToken[5] != 170) || (ownToken[6] != 80) || (ownToken[7] != 0x98))
                {
                    this.peFile = null;
                }
                publicKeyToken = null;
                // A loaded key gives the public key token, the PublicKey flags and a reserved
                // signature space in the image.
                if ((this.KeyPair != null) && (this.KeyPair.Length != 0))
                {
                    publicKeyToken = CodeGenerator.GetPublicKeyToken(this.KeyPair);
                    this.strongNameFlags = StrongNameFlags.PublicKey;
                    this.assemblyDef.AddAssemblyFlags(AssemblyAttributeFlags.PublicKey);
                    // The key's bit length is read from offset 24 of the key blob and turned into
                    // bytes. For example, 2048 bits reserves 256 bytes for the strong-name
                    // signature in the PE image.
                    int keySize = BitConverter.ToInt32(this.KeyPair, 0x18) / 8;
                    this.peFile.SetStrongNameSize(keySize);
                    // A signed output with any unsigned reference is an error, even though the key
                    // itself loaded.
                    if (this.hasUnsignedReferences)
                    {
                        this.Emitter.HasErrors = true;
                        this.Validator.AddDiagnostic(null, OpCode.UnsignedReference, "");
                    }
                }
                else
                {
                    this.strongNameFlags = StrongNameFlags.None;
                }
                // The machine type follows the target platform. AnyCPU and x86 both use I386, and
                // the 32-bit flag below tells them apart.
                switch (this.Platform)
                {
                    case DotNetMode.ia64:
                        this.peFile.SetMachine(MachineType.IA64);
                        break;

                    case DotNetMode.x64:
                        this.peFile.SetMachine(MachineType.AMD64);
                        break;

                    default:
                        this.peFile.SetMachine(MachineType.I386);
                        break;
                }
                // The assembly's identity is registered with its token, key and file name before
                // the version info is set.
                this.RegisterAssemblyIdentity(publicKeyToken, this.KeyPair, this.peFile.GetThisAssembly().FileName);
                this.assemblyDef.SetVersionInfo(this.AssemblyVersion[0], this.AssemblyVersion[1], this.AssemblyVersion[2], this.AssemblyVersion[3], this.KeyPair, this.strongNameFlags, this.Culture);
                // On Mono the image is marked signed in the CLR header whenever a key pair is
                // present and delay signing is off.
                if (CodeGenerator.IsMono() && (!this.DelaySign && (this.KeyPair != null)))
                {
                    this.corFlags |= CorHeaderFlags.StrongNameSigned;
                }
                // An x86 target adds the 32-bit-required header flag; AnyCPU keeps I386 without
                // it.
                if (this.Platform == DotNetMode.x86)
                {
                    this.corFlags |= CorHeaderFlags.Required32Bit;
                }
                // Framework version v25 sets the minor runtime version in the header to 5.
                if (this.FrameworkVersion == DotNetVersion.v25)
                {
                    this.peFile.GetHeader().MinorRuntimeVersion = 5;
                }
                this.peFile.SetCorFlags(this.corFlags);
                // Win32 resources come after the assembly attributes have been processed, because
                // they use the collected title, company and version text.
                this.AddWin32Resources();
                this.WriteOutput();
                if (this.GenerateSatellites)
                {
                    this.WriteSatelliteAssemblies();
                }
                // The result reflects errors from writing, signing and satellites as well as from
                // earlier steps.
                return !this.Emitter.HasErrors;
            }
            finally
            {
                // Cleanup runs on every path, including exceptions rethrown by WriteOutput.
                this.Cleanup();
                if (this.outputStream != null)
                {
                    this.outputStream.Close();
                }
                if (this.Emitter.HasErrors)
                {
                    try
                    {
                        // Only the main output file is deleted; satellites already written stay on
                        // disk.
                        File.Delete(this.Emitter.OutputName);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Compares two model types by structure: modifiers, generic parameters, instances, arrays,
        /// pointers and by-refs are compared part by part, and other kinds only by reference. It
        /// recurses through type arguments and element types.
        /// </summary>
        internal sealed override bool AreTypesEqual(TypeReference left, TypeReference right)
        {
            if ((left == null) || (right == null))
            {
                // Two nulls count as equal, and null never equals a non-null type.
                return (left == right);
            }
            // A generic instance with no arguments is compared as its generic type. For example,
            // an empty instantiation of List equals List itself.
            if ((left.Kind == TypeKind.GenericInstance) && ((left.GenInstParamCount == 0) && (left.GenInstType != null)))
            {
                left = left.GenInstType;
            }
            if ((right.Kind == TypeKind.GenericInstance) && ((right.GenInstParamCount == 0) && (right.GenInstType != null)))
            {
                right = right.GenInstType;
            }
            if (left == right)
            {
                return true;
            }
            if (left.Kind == right.Kind)
            {
                switch (left.Kind)
                {
                    case TypeKind.Modified:
                        // Both the modifier type and the modified type must match.
                        return (this.AreTypesEqual(left.ModModifierType, right.ModModifierType) && this.AreTypesEqual(left.ModActualType, right.ModActualType));

                    case TypeKind.GenericParameter:
                        // Generic parameters are equal when both belong to methods, or both to
                        // types, and they have the same position. The owner itself is not
                        // compared.
                        if ((left.GenOwnerMethod == null) != (right.GenOwnerMethod == null))
                        {
                            return false;
                        }
                        if (left.GenParameterNo != right.GenParameterNo)
                        {
                            return false;
                        }
                        return true;

                    case TypeKind.GenericInstance:
                        // Two Nullable instances are compared by their single type argument only.
                        if (left.IsNullable && right.IsNullable)
                        {
                            return this.AreTypesEqual(left.GetGenInstParam(0), right.GetGenInstParam(0));
                        }
                        if (!this.AreTypesEqual(left.GenInstType, right.GenInstType))
                        {
                            return false;
                        }
                        // The generic definitions must match, then the argument counts, then each
                        // argument in order.
                        if (left.GenInstParamCount != right.GenInstParamCount)
                        {
                            return false;
                        }
                        for (int index = 0; index < left.GenInstParamCount; index++)
                        {
                            if (!this.AreTypesEqual(left.GetGenInstParam(index), right.GetGenInstParam(index)))
                            {
                                return false;
                            }
                        }
                        return true;

                    case TypeKind.Array:
                    case TypeKind.MultiDimArray:
                        // Rank and element type must match before the bounds are looked at.
                        if ((left.ArrayDim == right.ArrayDim) && this.AreTypesEqual(left.SubType, right.SubType))
                        {
                            if ((left.Kind == TypeKind.MultiDimArray) != (right.Kind == TypeKind.MultiDimArray))
                            {
                                return false;
                            }
                            // Only low bounds are compared. Arrays that differ only in high bounds
                            // are treated as equal.
                            return OverloadResolver.AreBoundsEqual(left.LowBounds, right.LowBounds);
                        }
                        return false;

                    case TypeKind.Pointer:
                    case TypeKind.ByRef:
                        // Pointers and by-refs are equal when their referenced types are.
                        return this.AreTypesEqual(left.SubType, right.SubType);
                }
            }
            // Different kinds, or two distinct named types that are not the same object, are not
            // equal.
            return false;
        }
        /// <summary>
        /// Releases the output stream when Generate did not run or did not finish.
        /// </summary>
        public void Dispose()
        {
            // Cleanup runs only if the stream was still open. Errors are swallowed, because
            // Dispose may run after a failure.
            if (this.outputStream != null)
            {
                try
                {
                    this.outputStream.Close();
                }
                catch
                {
                }
                try
                {
                    this.Cleanup();
                }
                catch
                {
                }
                this.outputStream = null;
            }
        }
        /// <summary>
        /// Returns the IsVolatile modifier type, resolving it on the first call and caching it.
        /// </summary>
        internal MetaDataItem GetIsVolatileType()
        {
            if (this.isVolatileType == null)
            {
                // The IsVolatile type is resolved once and cached. A missing type is reported each
                // time the cache is still empty.
                this.isVolatileType = this.ResolveType(this.Validator.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.ISVOLATILE"), false) as MetaDataItem;
                if (this.isVolatileType == null)
                {
                    this.Validator.AddDiagnostic(null, OpCode.TypeNotFound, "System.Runtime.compilerServices.IsVolatile");
                    this.Emitter.HasErrors = true;
                }
            }
            return this.isVolatileType;
        }
        /// <summary>
        /// The names are upper case because GenerateAttributes compares them with
        /// TypeReference.UpperFullName.
        /// </summary>
        private static string CopyrightAttributeName = "SYSTEM.REFLECTION.ASSEMBLYCOPYRIGHTATTRIBUTE";
        private static string DescriptionAttributeName = "SYSTEM.REFLECTION.ASSEMBLYDESCRIPTIONATTRIBUTE";
        private static string FileVersionAttributeName = "SYSTEM.REFLECTION.ASSEMBLYFILEVERSIONATTRIBUTE";
        private static string CompanyAttributeName = "SYSTEM.REFLECTION.ASSEMBLYCOMPANYATTRIBUTE";
        private static string ProductAttributeName = "SYSTEM.REFLECTION.ASSEMBLYPRODUCTATTRIBUTE";
        private static string TrademarkAttributeName = "SYSTEM.REFLECTION.ASSEMBLYTRADEMARKATTRIBUTE";
        private static string TitleAttributeName = "SYSTEM.REFLECTION.ASSEMBLYTITLEATTRIBUTE";
        private static string FieldOffsetAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.FIELDOFFSETATTRIBUTE";
        private static string StructLayoutAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.STRUCTLAYOUTATTRIBUTE";
        private static string MarshalAsAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.MARSHALASATTRIBUTE";
        private static string KeyFileAttributeName = "SYSTEM.REFLECTION.ASSEMBLYKEYFILEATTRIBUTE";
        private static string DelaySignAttributeName = "SYSTEM.REFLECTION.ASSEMBLYDELAYSIGNATTRIBUTE";
        private static string KeyNameAttributeName = "SYSTEM.REFLECTION.ASSEMBLYKEYNAMEATTRIBUTE";
        private static string VersionAttributeName = "SYSTEM.REFLECTION.ASSEMBLYVERSIONATTRIBUTE";
        private static string InAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.INATTRIBUTE";
        private static string OutAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.OUTATTRIBUTE";
        private static string OptionalAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.OPTIONALATTRIBUTE";
        private static string NonSerializedAttributeName = "SYSTEM.NONSERIALIZEDATTRIBUTE";
        private static string SerializableAttributeName = "SYSTEM.SERIALIZABLEATTRIBUTE";
        private static string DllImportAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.DLLIMPORTATTRIBUTE";
        private static string ComImportAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.COMIMPORTATTRIBUTE";
        private static string DebuggableAttributeName = "SYSTEM.DIAGNOSTICS.DEBUGGABLEATTRIBUTE";
        private static string GuidAttributeName = "SYSTEM.RUNTIME.INTEROPSERVICES.GUIDATTRIBUTE";
        private static string MethodImplAttributeName = "SYSTEM.RUNTIME.COMPILERSERVICES.METHODIMPLATTRIBUTE";
        private static string SuppressUnmanagedCodeSecurityAttributeName = "SYSTEM.SECURITY.SUPPRESSUNMANAGEDCODESECURITYATTRIBUTE";
        /// <summary>
        /// Static initializers run in text order, so the names above are set before these hashes
        /// are computed; moving a hash above its name would hash null.
        /// </summary>
        private static int CopyrightAttributeHash = Helpers.GetStringHash(CopyrightAttributeName);
        private static int DescriptionAttributeHash = Helpers.GetStringHash(DescriptionAttributeName);
        private static int FileVersionAttributeHash = Helpers.GetStringHash(FileVersionAttributeName);
        private static int CompanyAttributeHash = Helpers.GetStringHash(CompanyAttributeName);
        private static int ProductAttributeHash = Helpers.GetStringHash(ProductAttributeName);
        private static int TrademarkAttributeHash = Helpers.GetStringHash(TrademarkAttributeName);
        private static int TitleAttributeHash = Helpers.GetStringHash(TitleAttributeName);
        private static int FieldOffsetAttributeHash = Helpers.GetStringHash(FieldOffsetAttributeName);
        private static int StructLayoutAttributeHash = Helpers.GetStringHash(StructLayoutAttributeName);
        private static int MarshalAsAttributeHash = Helpers.GetStringHash(MarshalAsAttributeName);
        private static int KeyFileAttributeHash = Helpers.GetStringHash(KeyFileAttributeName);
        private static int DelaySignAttributeHash = Helpers.GetStringHash(DelaySignAttributeName);
        private static int KeyNameAttributeHash = Helpers.GetStringHash(KeyNameAttributeName);
        private static int VersionAttributeHash = Helpers.GetStringHash(VersionAttributeName);
        private static int InAttributeHash = Helpers.GetStringHash(InAttributeName);
        private static int OutAttributeHash = Helpers.GetStringHash(OutAttributeName);
        private static int OptionalAttributeHash = Helpers.GetStringHash(OptionalAttributeName);
        private static int NonSerializedAttributeHash = Helpers.GetStringHash(NonSerializedAttributeName);
        private static int SerializableAttributeHash = Helpers.GetStringHash(SerializableAttributeName);
        private static int DllImportAttributeHash = Helpers.GetStringHash(DllImportAttributeName);
        private static int DebuggableAttributeHash = Helpers.GetStringHash(DebuggableAttributeName);
        private static int GuidAttributeHash = Helpers.GetStringHash(GuidAttributeName);
        private static int MethodImplAttributeHash = Helpers.GetStringHash(MethodImplAttributeName);
        private static int ComImportAttributeHash = Helpers.GetStringHash(ComImportAttributeName);
        private static int SuppressUnmanagedCodeSecurityAttributeHash = Helpers.GetStringHash(SuppressUnmanagedCodeSecurityAttributeName);
    }
}
