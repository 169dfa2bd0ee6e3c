/*
 * Holds one module's metadata tables and imports reflection or metadata members into that module.
 * The constructor builds the tables, the service bundle and the import cache, and both visitor
 * entry points walk those tables. Each Import overload checks its arguments and any generic
 * context, wraps them in an ImportState over services.Items, and hands off to services.Rules for
 * reflection objects or to services.Items for metadata objects. AddReference copies a type, method
 * or field and appends the copy either to AssemblyRefs or to the context type's lists. Complete is
 * the last step: it runs the optional visitor, completes methods held in AssemblyRefs types, and
 * then releases any symbol reader that ReadSymbols attached.
 */
namespace Compiler.Metadata;

using System;
using System.Text;
using System.Collections;

/// <summary>
/// One module: its Mvid, its main-module flag, its metadata tables and the services that resolve
/// tokens, import members and read or write symbols and blobs. It is sealed and derives from
/// MetadataNode, which supplies the name.
/// </summary>
public sealed class ModuleScope : MetadataNode, IContextHolder, IVisitable, INamedElement, IElementAcceptor, ITypedSymbol
{
    /// <summary>
    /// Set to a new Guid by the constructor, so two modules built the same way get different values
    /// unless a caller assigns Mvid.
    /// </summary>
    private Guid mvid;
    /// <summary>
    /// visitOnComplete comes from options.RunVisitor and stays false when no options are given;
    /// Complete reads it.
    /// </summary>
    private bool isMain, visitOnComplete;

    private TypeDefTable typeDefs;
    private ExportedTypeTable exportedTypes;
    private ResourceTable resources;
    private AssemblyRefTable assemblyRefs;
    private MemberRefTable memberRefs;
    private EventTable events;
    private FileTable files;
    private CustomAttributeList customAttributes;
    private ModuleContext context;
    /// <summary>
    /// Falls back to ReaderSettings.CreateDefault() when no options are passed; the Settings setter
    /// also drops the cached securityReader.
    /// </summary>
    private Loading.ReaderSettings settings;
    private Loading.ImportOptions importOptions;

    /// <summary>
    /// Built with this module as owner; Store, Items, Rules and Counters on it serve resolution,
    /// importing and symbol output.
    /// </summary>
    private ServiceBundle services;
    private ImportCache cache;
    /// <summary>
    /// Created on the first security read and reset to null by the Settings setter, so the next
    /// read picks up the new Settings.Resolver.
    /// </summary>
    private SecurityBlobReader securityReader;

    public Guid Mvid
    {
        get { return mvid; }
        set { mvid = value; }
    }
    public bool IsMain
    {
        get { return isMain; }
        set { isMain = value; }
    }
    public TypeDefTable TypeDefs { get { return typeDefs; } }
    public ExportedTypeTable ExportedTypes { get { return exportedTypes; } }
    public ResourceTable Resources { get { return resources; } }
    public AssemblyRefTable AssemblyRefs { get { return assemblyRefs; } }
    public MemberRefTable MemberRefs { get { return memberRefs; } }
    public FileTable Files { get { return files; } }
    /// <summary>
    /// Created on first access; HasCustomAttributes checks the field directly, so asking it never
    /// creates the list.
    /// </summary>
    public EventTable Events { get { return events ?? (events = new EventTable(this)); } }
    public Boolean HasCustomAttributes { get { return customAttributes != null && customAttributes.Count > 0; } }
    public CustomAttributeList CustomAttributes { get { return customAttributes ?? (customAttributes = new CustomAttributeList(this)); } }
    public ModuleContext Context2 { get { return context; } }

    internal ServiceBundle Importer { get { return services; } }
    internal ImportCache Cache { get { return cache; } }
    internal Loading.ImportOptions Options { get { return importOptions; } }

    /// <summary>
    /// Visits this module as a namespace, then TypeDefs, ExportedTypes and Resources, in that
    /// order; the IVisitor overload below walks AssemblyRefs and MemberRefs instead.
    /// </summary>
    public override void Accept(IElementVisitor visitor)
    {
        visitor.VisitNamespace(this);

        TypeDefs.Accept(visitor);
        ExportedTypes.Accept(visitor);
        Resources.Accept(visitor);
    }

    public void Accept(IVisitor visitor)
    {
        visitor.VisitNamespace(this);

        AssemblyRefs.Accept(visitor);
        MemberRefs.Accept(visitor);
    }

    /// <summary>
    /// Both public constructors pass null options, so they get default reader settings and no visit
    /// on Complete.
    /// </summary>
    public ModuleScope(string name, ModuleContext assembly)
        : this(name, assembly, null, false)
    {
    }

    public ModuleScope(string name, ModuleContext assembly, bool isMain)
        : this(name, assembly, null, isMain)
    {
    }

    /// <summary>
    /// A null assembly throws ArgumentNullException, and so does a null or empty name.
    /// </summary>
    internal ModuleScope(string name, ModuleContext assembly, ImportOptionsInternal options, bool isMain)
        : base(name)
    {
        if (assembly == null)
            throw new ArgumentNullException("asm");

        if (name == null || name.Length == 0)
            throw new ArgumentNullException("name");

        context = assembly;
        this.isMain = isMain;
        mvid = Guid.NewGuid();

        if (options != null)
        {
            settings = options.Settings;
            importOptions = options.Options;
            visitOnComplete = options.RunVisitor;
        }
        else settings = Loading.ReaderSettings.CreateDefault();

        // Every table is created here with this module as owner, so the table getters never return
        // null; only events and custom attributes are created lazily.
        exportedTypes = new ExportedTypeTable(this);
        typeDefs = new TypeDefTable(this);
        resources = new ResourceTable(this);
        assemblyRefs = new AssemblyRefTable(this);
        memberRefs = new MemberRefTable(this);
        files = new FileTable(this);
        services = new ServiceBundle(this);
        // The cache is keyed to the module's assembly context, not to this module itself.
        cache = new ImportCache(assembly);
    }

    /// <summary>
    /// Token lookup is delegated entirely to the service bundle's store.
    /// </summary>
    public IContextHolder Resolve(Mono.Cecil.MetadataToken token)
    {
        return services.Store.Resolve(token);
    }

    public IContextHolder Resolve(Mono.Cecil.TokenType table, Int32 row)
    {
        // The row is cast to uint, so a negative row becomes a large unsigned value.
        return Resolve(new Mono.Cecil.MetadataToken(table, (uint)row));
    }

    /// <summary>
    /// Rejects a context type that belongs to another module before running the generic check.
    /// </summary>
    private void ValidateContext(RawArrayInfo context)
    {
        if (context.Module != this)
            throw new ArgumentException("The context parameter does not belongs to this module");

        CheckGeneric(context);
    }

    private void ValidateContext(MethodEntry context)
    {
        CheckGeneric(context);
    }

    /// <summary>
    /// A context whose Symbol collection is empty is rejected as not generic, so every
    /// context-taking Import overload needs a type or method that has generic parameters.
    /// </summary>
    private static void CheckGeneric(ISymbolReference context)
    {
        if (context == null)
            throw new ArgumentNullException("context");

        if (context.Symbol.Count == 0)
            throw new ArgumentException("The context parameter is not a generic type");
    }

    /// <summary>
    /// The overloads without an importer always use services.Items; the context overloads also
    /// carry the generic context into the state.
    /// </summary>
    private ImportState CreateImportState()
    {
        return new ImportState(services.Items);
    }

    private static ImportState CreateImportState(IOperatorFactory importer)
    {
        return new ImportState(importer);
    }

    private ImportState CreateImportState(RawArrayInfo context)
    {
        return new ImportState(services.Items, context);
    }

    private ImportState CreateImportState(MethodEntry context)
    {
        return new ImportState(services.Items, context);
    }

    private static ImportState CreateImportState(IOperatorFactory importer, RawArrayInfo context)
    {
        return new ImportState(importer, context);
    }

    /// <summary>
    /// Reflection types go through services.Rules, while MetadataType inputs further down go
    /// through services.Items.
    /// </summary>
    public MetadataType Import(Type type)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        return services.Rules.ImportType(type, CreateImportState());
    }

    public MetadataType Import(Type type, RawArrayInfo context)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        ValidateContext(context);

        return services.Rules.ImportType(type, CreateImportState(context));
    }

    public MetadataType Import(Type type, MethodEntry context)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        ValidateContext(context);

        return services.Rules.ImportType(type, CreateImportState(context));
    }

    /// <summary>
    /// A ConstructorInfo goes to ImportConstructor; any other MethodBase is cast with as to
    /// MethodInfo and goes to ImportMethod.
    /// </summary>
    public MethodReference Import(System.Reflection.MethodBase method)
    {
        if (method == null)
            throw new ArgumentNullException("meth");

        if (method is System.Reflection.ConstructorInfo)
            return services.Rules.ImportConstructor(method as System.Reflection.ConstructorInfo, CreateImportState());

        return services.Rules.ImportMethod(method as System.Reflection.MethodInfo, CreateImportState());
    }

    /// <summary>
    /// The state is built once and shared by whichever import path is taken.
    /// </summary>
    public MethodReference Import(System.Reflection.MethodBase method, RawArrayInfo context)
    {
        if (method == null)
            throw new ArgumentNullException("meth");

        ValidateContext(context);

        ImportState state = CreateImportState(context);

        if (method is System.Reflection.ConstructorInfo)
            return services.Rules.ImportConstructor(method as System.Reflection.ConstructorInfo, state);

        return services.Rules.ImportMethod(method as System.Reflection.MethodInfo, state);
    }

    public FieldRef Import(System.Reflection.FieldInfo field)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        return services.Rules.ImportField(field, CreateImportState());
    }

    public FieldRef Import(System.Reflection.FieldInfo field, RawArrayInfo context)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        ValidateContext(context);

        return services.Rules.ImportField(field, CreateImportState(context));
    }

    public FieldRef Import(System.Reflection.FieldInfo field, MethodEntry context)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        ValidateContext(context);

        return services.Rules.ImportField(field, CreateImportState(context));
    }

    /// <summary>
    /// Metadata imports use CreateTypeRef, CreateCast or CreateBinary on services.Items, each given
    /// a fresh ImportState.
    /// </summary>
    public MetadataType Import(MetadataType type)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        return services.Items.CreateTypeRef(type, CreateImportState());
    }

    public MetadataType Import(MetadataType type, RawArrayInfo context)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        ValidateContext(context);

        return services.Items.CreateTypeRef(type, CreateImportState(context));
    }

    public MetadataType Import(MetadataType type, MethodEntry context)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        ValidateContext(context);

        return services.Items.CreateTypeRef(type, CreateImportState(context));
    }

    public MethodReference Import(MethodReference method)
    {
        if (method == null)
            throw new ArgumentNullException("meth");

        return services.Items.CreateCast(method, CreateImportState());
    }

    public MethodReference Import(MethodReference method, RawArrayInfo context)
    {
        if (method == null)
            throw new ArgumentNullException("meth");

        ValidateContext(context);

        return services.Items.CreateCast(method, CreateImportState(context));
    }

    public MethodReference Import(MethodReference method, MethodEntry context)
    {
        if (method == null)
            throw new ArgumentNullException("meth");

        ValidateContext(context);

        return services.Items.CreateCast(method, CreateImportState(context));
    }

    public FieldRef Import(FieldRef field)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        return services.Items.CreateBinary(field, CreateImportState());
    }

    public FieldRef Import(FieldRef field, RawArrayInfo context)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        ValidateContext(context);

        return services.Items.CreateBinary(field, CreateImportState(context));
    }

    public FieldRef Import(FieldRef field, MethodEntry context)
    {
        if (field == null)
            throw new ArgumentNullException("field");

        ValidateContext(context);

        return services.Items.CreateBinary(field, CreateImportState(context));
    }

    /// <summary>
    /// Each helper forwards to the static Copy of its type with the given state.
    /// </summary>
    private static FieldSig CopyField(FieldSig field, ImportState state)
    {
        return FieldSig.Copy(field, state);
    }

    private static MethodEntry CopyMethod(MethodEntry method, ImportState state)
    {
        return MethodEntry.Copy(method, state);
    }

    private static RawArrayInfo CopyType(RawArrayInfo type, ImportState state)
    {
        return RawArrayInfo.Copy(type, state);
    }

    /// <summary>
    /// With no context, the copied type goes into AssemblyRefs; the only check here is that type
    /// and importer are non-null, with no module or generic check.
    /// </summary>
    public RawArrayInfo AddReference(RawArrayInfo type)
    {
        return AddReference(type, services.Items);
    }

    public RawArrayInfo AddReference(RawArrayInfo type, IOperatorFactory importer)
    {
        if (type == null)
            throw new ArgumentNullException("type");

        if (importer == null)
            throw new ArgumentNullException("importer");

        RawArrayInfo result = CopyType(type, CreateImportState(importer));

        AssemblyRefs.Add(result);

        return result;
    }

    public RawArrayInfo AddReference(RawArrayInfo type, RawArrayInfo context)
    {
        return AddReference(type, context, services.Items);
    }

    /// <summary>
    /// The copy is appended to the context's NestedTypes rather than to AssemblyRefs.
    /// </summary>
    public RawArrayInfo AddReference(RawArrayInfo type, RawArrayInfo context, IOperatorFactory importer)
    {
        CheckArguments(type, context, importer);

        RawArrayInfo result = CopyType(type, CreateImportState(importer, context));

        context.NestedTypes.Append(result);

        return result;
    }

    public MethodEntry AddReference(MethodEntry method, RawArrayInfo context)
    {
        return AddReference(method, context, services.Items);
    }

    /// <summary>
    /// Shared by the context overloads of AddReference; unlike CheckGeneric, it does not require
    /// the context to be generic, only non-null and owned by this module.
    /// </summary>
    private void CheckArguments(MemberEntry definition, RawArrayInfo context, IOperatorFactory importer)
    {

        if (definition == null)
            throw new ArgumentNullException("definition");

        if (context == null)
            throw new ArgumentNullException("context");

        if (importer == null)
            throw new ArgumentNullException("importer");

        if (context.Module != this)
            throw new ArgumentException("The context parameter does not belongs to this module");
    }

    /// <summary>
    /// The copy is built with the context in its import state and then appended to context.Methods.
    /// </summary>
    public MethodEntry AddReference(MethodEntry method, RawArrayInfo context, IOperatorFactory importer)
    {
        CheckArguments(method, context, importer);

        MethodEntry result = CopyMethod(method, CreateImportState(importer, context));

        context.Methods.Append(result);

        return result;
    }

    public FieldSig AddReference(FieldSig field, RawArrayInfo context)
    {
        return AddReference(field, context, services.Items);
    }

    /// <summary>
    /// Same path as the method overload, but the copy goes to context.Fields.
    /// </summary>
    public FieldSig AddReference(FieldSig field, RawArrayInfo context, IOperatorFactory importer)
    {
        CheckArguments(field, context, importer);

        FieldSig result = CopyField(field, CreateImportState(importer, context));

        context.Fields.Append(result);

        return result;
    }

    /// <summary>
    /// Runs the optional visitor first, then completes every method and method instance of each
    /// type in AssemblyRefs, and last releases the symbol reader.
    /// </summary>
    public void Complete()
    {
        if (visitOnComplete)
            services.Store.VisitNamespace(this);

        foreach (RawArrayInfo type in AssemblyRefs)
        {
            foreach (MethodEntry method in type.Methods)
                method.Complete();

            foreach (MethodEntry instance in type.MethodInstances)
                instance.Complete();
        }

        // Disposing the reader and clearing it means a second Complete call skips this step.
        if (services.Store.SymbolReader == null)
            return;

        services.Store.SymbolReader.Dispose();
        services.Store.SymbolReader = null;
    }

    /// <summary>
    /// Attaches a reader built by the factory for this module; Complete disposes whatever reader is
    /// attached.
    /// </summary>
    public void ReadSymbols()
    {
        services.Store.SymbolReader = Debugging.SymbolReaderFactory.Create(this);
    }

    public void ReadSymbols(Debugging.ISymbolReader reader)
    {
        services.Store.SymbolReader = reader;
    }

    /// <summary>
    /// The overloads below each set this flag first and then store a provider, a file name, or both
    /// on services.Counters.
    /// </summary>
    public void WriteSymbols()
    {
        services.Counters.WriteSymbols = true;
    }

    public void WriteSymbols(Debugging.ISymbolWriterProvider provider)
    {
        WriteSymbols();

        services.Counters.SymbolWriter = provider;
    }

    public void WriteSymbols(String fileName)
    {
        WriteSymbols();

        services.Counters.SymbolFileName = fileName;
    }

    public void WriteSymbols(String fileName, Debugging.ISymbolWriterProvider provider)
    {
        WriteSymbols(fileName);

        services.Counters.SymbolWriter = provider;
    }

    /// <summary>
    /// An undecoded attribute returns its stored bytes, or an empty array when there are none; a
    /// decoded one is encoded again from its signature and arguments.
    /// </summary>
    public byte[] GetBlob(CustomAttribute attribute)
    {
        CustomAttribute current = attribute;

        if (!attribute.IsDecoded)
            return current.Blob ?? new byte[0];

        return services.Counters.BlobWriter.Write(CounterSet.GetSignature(attribute), attribute.Arguments);
    }

    /// <summary>
    /// An undecoded declaration returns its Blob as stored, with no empty-array substitution. A
    /// decoded one with a permission set becomes the UTF-16 bytes of its XML text; without one it
    /// becomes an empty array.
    /// </summary>
    public byte[] GetBlob(SecurityDeclaration declaration)
    {
        if (!declaration.IsDecoded)
            return declaration.Blob;

        if (declaration.PermissionSet != null)
            return Encoding.Unicode.GetBytes(declaration.PermissionSet.ToXml().ToString());

        return new byte[0];
    }

    public CustomAttribute Read(MethodReference constructor, byte[] blob)
    {
        return services.Store.ReadCustomAttribute(constructor, blob);
    }

    /// <summary>
    /// The reader is created lazily from Settings.Resolver and the store, and reused until Settings
    /// changes.
    /// </summary>
    public SecurityDeclaration Read(RecordKind kind, byte[] blob)
    {
        if (securityReader == null)
            securityReader = new SecurityBlobReader(Settings.Resolver, services.Store);

        return securityReader.Read(kind, blob);
    }

    /// <summary>
    /// For example, a main module prints "(main), Mvid=" followed by its Guid, and any other module
    /// prints only "Mvid=" and the Guid.
    /// </summary>
    public override String ToString()
    {
        String prefix = isMain ? "(main), Mvid=" : "Mvid=";

        return prefix + mvid.ToString();
    }

    /// <summary>
    /// Assigning settings clears securityReader so that security reads use the new resolver.
    /// </summary>
    public Loading.ReaderSettings Settings { get { return settings; } set { settings = value; securityReader = null; } }
}

/// <summary>
/// Base element that holds a name, a metadata token and a per-node dictionary; ModuleScope and
/// other nodes derive from it.
/// </summary>
public class MetadataNode : IContextHolder, IDictionaryProvider, INamedElement, IElementAcceptor
{
    private String name;
    private Mono.Cecil.MetadataToken context;
    private IDictionary dictionary;

    public String Name { get { return name; } set { name = value; } }
    public Mono.Cecil.MetadataToken Context { get { return context; } set { context = value; } }
    /// <summary>
    /// Created as a Hashtable on first access through the interface and kept for the node's
    /// lifetime.
    /// </summary>
    IDictionary IDictionaryProvider.Dictionary { get { return dictionary ?? (dictionary = new Hashtable()); } }

    public MetadataNode(String name)
    {
        this.name = name;
    }

    /// <summary>
    /// By default a node visits only itself; ModuleScope overrides this to walk its tables as well.
    /// </summary>
    public virtual void Accept(IElementVisitor visitor)
    {
        visitor.VisitElement(this);
    }
}
