/*
 * Declares compiler metadata contracts: holder interfaces that pair a Mono.Cecil MetadataToken
 * context with a symbol, value, reference, expression or type info; two visitor interfaces with
 * one callback per element kind; and bit-packed enums for scope, field, method, module, type,
 * routine and element attributes. Several of these enums keep a kind number in their low bits,
 * read through a Mask member, and use the higher bits as independent flags. A kind must therefore
 * be read by masking and comparing, not with HasFlag. The Ӗ namespace declares COM views of an
 * unmanaged symbol writer and a metadata emitter.
 */
namespace Compiler.Metadata
{
  using System;

  using System.Diagnostics;


  using System.Collections.Generic;

  using BranoMex.Prirara.Project;

  using BranoMex.Prirara.TokenWrapper;


  using System.Collections;

  /// <summary>
  /// Combines a token context, a dictionary and visitor acceptance with an assembly name; Owner
  /// here is a MetadataType, which IAssemblyReference hides with a member of a different type.
  /// </summary>
  public interface IAssemblyInfo : IContextHolder, IDictionaryProvider, IVisitable
  {
    string AssemblyName { get; set; }
    MetadataType Owner { get; }
  }

  /// <summary>
  /// Mono.Cecil's MetadataToken is a struct, so reading Context yields a copy, and any change must
  /// be written back through the setter.
  /// </summary>
  public interface IContextHolder
  {
    global::Mono.Cecil.MetadataToken Context { get; set; }
  }

  public interface IDictionaryProvider
  {
    System.Collections.IDictionary Dictionary { get; }
  }

  public interface IVisitable
  {
    void Accept(IVisitor visitor);
  }

  /// <summary>
  /// Some callbacks share a parameter type: VisitType, VisitDelegateType and VisitGenericType all
  /// take MetadataType; VisitArrayInfo and VisitArrayType take RawArrayInfo; VisitLocal and
  /// VisitLocalDeclaration take Ṓ. The method called, not the argument's type, therefore tells the
  /// visitor which case it has. LeaveNamespace is the only Leave callback and pairs with
  /// VisitNamespace. Every implementer must supply all members, so adding one breaks each existing
  /// visitor.
  /// </summary>
  public interface IVisitor
  {
    void VisitNamespace(ModuleScope scope);
    void VisitUnit(ḱ item);
    void VisitArrayInfo(RawArrayInfo item);
    void VisitClass(fp item);
    void VisitType(MetadataType item);
    void VisitStruct(fq item);
    void VisitInterface(Გ item);
    void VisitEnum(fr item);
    void VisitDelegateType(MetadataType item);
    void VisitRecord(fs item);
    void VisitGenericType(MetadataType item);
    void VisitSet(ft item);
    void VisitTypeReference(ᵨ item);
    void VisitPointer(fu item);
    void VisitArrayType(RawArrayInfo item);
    void VisitRoutine(ᵿ routine);
    void VisitProperty(ᶀ item);
    void VisitEvent(fv item);
    void VisitLocal(Ṓ local);
    void VisitParameter(gf item);
    void VisitLocalDeclaration(Ṓ local);
    void VisitConstant(ṕ item);
    void VisitModifier(gg item);
    void VisitMethodBody(gh item);
    void VisitStatement(ṃ item);
    void VisitScope(aq scope);
    void VisitBlock(gj block);
    void VisitMember(gk member);
    void VisitExpression(Ṻ item);
    void VisitOperand(Ṿ operand);
    void VisitSymbol(ᵌ symbol);
    void VisitCustomAttribute(CustomAttribute item);
    void VisitDeclaration(am declaration);
    void VisitGenericParam(GenericParamRef parameter);
    void VisitTypeInfo(ᶃ typeInfo);
    void LeaveNamespace(ModuleScope scope);
  }

  public interface INamedElement : IContextHolder
  {
    string ElementName { get; set; }
  }

  public interface IElementAcceptor
  {
    void Accept(IElementVisitor visitor);
  }

  /// <summary>
  /// VisitField and VisitMethod both receive ᴾ, so only the callback chosen separates fields from
  /// methods. VisitNamespace has the same name and ModuleScope parameter as in IVisitor, so a class
  /// implementing both interfaces satisfies both with one public method unless it implements one of
  /// them explicitly.
  /// </summary>
  public interface IElementVisitor
  {
    void VisitField(ᴾ element);
    void VisitProperty(hy item);
    void VisitEvent(fx item);
    void VisitParameter(Ḗ item);
    void VisitLocal(ix item);
    void VisitStatement(iz item);
    void VisitBlock(ja item);
    void VisitExpression(jb item);
    void VisitNamespace(ModuleScope scope);
    void VisitUnit(Ḱ unit);
    void VisitScope(ᴪ scope);
    void VisitType(id unit);
    void VisitMethod(ᴾ element);
  }
  public interface ITypedSymbol
  {
    ᵌ Symbol { get; }
    bool HasSymbol { get; }

  }

  public interface IBinaryData
  {
    byte[] Data { get; }
    bool IsEmpty { get; }
    bool Load();
  }

  public interface IScopedElement
  {
    bool IsLocal { get; }
    bool IsUsed { get; set; }
    bool IsAssigned { get; set; }
    Visibility2 Visibility { get; set; }
    ᵿ Parent { get; }
    ge Scope { get; }
    int GetIndex();
  }

  public interface ITypeInfoHolder : IContextHolder
  {
    ᶃ TypeInfo { get; set; }
  }

  /// <summary>
  /// The values are explicit, neither contiguous nor sorted (102 comes first, and 15 and 19 come
  /// after 42), and each name only restates its number. No member is 0 or 1, and casting any other
  /// int still yields a TokenKind without error.
  /// </summary>
  public enum TokenKind : int
  {
    Token102 = 102,
    Token2 = 2,
    Token3 = 3,
    Token4 = 4,
    Token5 = 5,
    Token6 = 6,
    Token7 = 7,
    Token8 = 8,
    Token9 = 9,
    Token10 = 10,
    Token11 = 11,
    Token12 = 12,
    Token20 = 20,
    Token31 = 31,
    Token32 = 32,
    Token38 = 38,
    Token42 = 42,
    Token15 = 15,
    Token19 = 19,
    Token21 = 21,
    Token22 = 22,
    Token23 = 23,
    Token25 = 25,
    Token26 = 26,
    Token27 = 27,
    Token28 = 28,
    Token29 = 29,
    Token30 = 30,
    Token34 = 34,
    Token35 = 35,
    Token36 = 36,
    Token37 = 37,
    Token40 = 40,
    Token43 = 43,
    Token44 = 44,
    Token45 = 45,
    Token80 = 80
  }

  public interface IValueHolder : IContextHolder
  {
    bool HasValue { get; }
    object Value { get; set; }
  }

  public interface IOperatorFactory
  {
    MetadataType CreateUnary(MetadataType type, ak context);
    ap CreateBinary(ap operand, ak context);
    ᵨ CreateCast(ᵨ operand, ak context);
  }

  public interface ISymbolReference : IContextHolder
  {
    am Symbol { get; }
    bool IsResolved { get; }
  }

  /// <summary>
  /// Redeclares Owner as a settable RawArrayInfo, which hides IAssemblyInfo.Owner. An implementer
  /// must provide both, at least one explicitly, and which Owner a caller gets depends on the
  /// static type it holds.
  /// </summary>
  public interface IAssemblyReference : IAssemblyInfo, IContextHolder, IDictionaryProvider, IVisitable, ITypedSymbol
  {
    RawArrayInfo Owner { get; set; }
    bool IsLoaded { get; set; }
    bool IsSigned { get; set; }
  }

  public interface IReferenceHolder : IContextHolder
  {
    ṍ Reference { get; }
    bool HasReference { get; }
  }

  public interface IExpressionHolder : IContextHolder
  {
    Ṻ Expression { get; }
    bool IsConstantExpression { get; }
  }

  public enum HashAlgorithm : uint
  {
    None = 0u,
    MD5 = 32771u,
    SHA1 = 32772u
  }

  /// <summary>
  /// Independent bits: PublicKey 0x1, Retargetable 0x100, DisableJitOptimizer 0x4000 and
  /// EnableJitTracking 0x8000; for example, PublicKey|Retargetable is 257.
  /// </summary>
  [Flags]
  public enum AssemblyFlags : uint
  {
    PublicKey = 1u,
    None = 0u,
    Retargetable = 256u,
    EnableJitTracking = 32768u,
    DisableJitOptimizer = 16384u
  }

  /// <summary>
  /// Static through Sealed occupy bits 0–4, External bit 12 and Generic bit 13. AllFlags is 53216,
  /// which is 0xCFE0 and sets bits 5–11, 14 and 15, so it shares no bit with any other member;
  /// flags &amp; AllFlags clears every named flag.
  /// </summary>
  [Flags]
  public enum ScopeFlags : ushort
  {
    None = 0,
    Static = 1,
    Abstract = 2,
    Virtual = 4,
    Override = 8,
    Sealed = 16,
    External = 4096,
    Generic = 8192,
    AllFlags = 53216
  }

  /// <summary>
  /// Two fields share one ushort: bits 0–1 hold the access value (None 0, Private 1, Protected 2),
  /// read with AccessMask, and bits 2–4 hold the storage flags covered by StorageMask 28. For
  /// example, AccessProtected|IsVolatile is 10; 10 &amp; 3 gives 2 and 10 &amp; 28 gives 8.
  /// </summary>
  [Flags]
  public enum FieldFlags : ushort
  {
    AccessMask = 3,
    AccessNone = 0,
    AccessPrivate = 1,
    AccessProtected = 2,
    StorageMask = 28,
    IsInitialized = 4,
    IsVolatile = 8,
    IsSerialized = 16
  }

  /// <summary>
  /// Bits 0–2 hold a kind number from 0 to 6, not separate flags. KindSetter (6) therefore contains
  /// the bit of KindConstructor (2), and HasFlag(KindConstructor) is true for a setter, so compare
  /// (flags &amp; KindMask) instead. For example, KindSetter|IsStatic is 8198, and 8198 &amp; 7 is
  /// 6.
  /// </summary>
  [Flags]
  public enum MethodFlags : ushort
  {
    KindMask = 7,
    KindNone = 0,
    KindMethod = 1,
    KindConstructor = 2,
    KindOperator = 3,
    KindDestructor = 4,
    KindGetter = 5,
    KindSetter = 6,
    IsAsync = 16,
    IsIterator = 32,
    IsVirtual = 64,
    IsOverride = 128,
    HasBody = 512,
    IsStatic = 8192,
    IsOverloaded = 1024,
    IsGeneric = 4096,
    IsExternal = 32768,
    IsAbstract = 256
  }

  public interface IMemberLookup
  {
    ᴾ Find(string name);
    ᴾ Find(Ḗ key);
  }

  /// <summary>
  /// The values 1 to 15 are stored as a short; no member is 0, so a default RecordKind has no name.
  /// </summary>
  public enum RecordKind : short
  {
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
    Kind8 = 8,
    Kind9 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind12 = 12,
    Kind13 = 13,
    Kind14 = 14,
    Kind15 = 15
  }

  /// <summary>
  /// Besides HasEntry (bit 0) and HasResources (64), two fields are packed here. KindMask 6 selects
  /// bits 1–2 (Library 2, Executable 4, Windows 6), and TargetMask 1792 selects bits 8–10 (X86 256,
  /// X64 512, AnyCpu 768, Arm 1024, IA64 1280). Windows and AnyCpu are the OR of other members, so
  /// test with (flags &amp; mask) == value. For example, HasEntry|KindExecutable|TargetAnyCpu is
  /// 773; 773 &amp; 6 is 4 and 773 &amp; 1792 is 768.
  /// </summary>
  [Flags]
  public enum ModuleFlags : ushort
  {
    HasEntry = 1,
    KindMask = 6,
    KindNone = 0,
    KindLibrary = 2,
    KindExecutable = 4,
    KindWindows = 6,
    HasResources = 64,
    TargetMask = 1792,
    TargetX86 = 256,
    TargetX64 = 512,
    TargetAnyCpu = 768,
    TargetArm = 1024,
    TargetIA64 = 1280
  }

  [Flags]
  public enum ScopeKind : int
  {
    KindMask = 7,
    KindLocal = 1,
    KindGlobal = 2
  }

  /// <summary>
  /// KindMask 3 reads bits 0–1 as Class 1, Struct 2 or Record 3. KindInterface and KindEnum share
  /// the value 4, so they compare equal and cannot be told apart once stored. For example,
  /// KindStruct|IsSealed is 130, and 130 &amp; 3 is 2. Plain equals KindNone (0), and AllFlags sets
  /// all sixteen bits.
  /// </summary>
  [Flags]
  public enum TypeFlags : ushort
  {
    KindMask = 3,
    KindNone = 0,
    KindClass = 1,
    KindStruct = 2,
    KindRecord = 3,
    KindInterface = 4,
    KindEnum = 4,
    Plain = 0,
    IsGeneric = 16,
    IsSealed = 128,
    IsAbstract = 4096,
    IsPartial = 32,
    IsNested = 8,
    AllFlags = 65535
  }

  /// <summary>
  /// Bits 0–2 hold a kind number from 0 to 6, read through KindMask, and IsHidden (8) is the next
  /// bit up. IsOverride and IsSealed both equal 256, so setting one sets the other and they read
  /// back identically. For example, KindConstructor|IsStatic|HasBody is 2+1024+2048 = 3074, and
  /// 3074 &amp; 7 is 2.
  /// </summary>
  [Flags]
  public enum RoutineFlags : ushort
  {
    KindMask = 7,
    KindNone = 0,
    KindMethod = 1,
    KindConstructor = 2,
    KindAccessor = 3,
    KindDestructor = 4,
    KindOperator = 5,
    KindLambda = 6,
    IsAsync = 16,
    IsIterator = 32,
    IsExternal = 64,
    IsVirtual = 128,
    IsOverride = 256,
    Plain = 0,
    IsSealed = 256,
    IsAbstract = 512,
    IsStatic = 1024,
    HasBody = 2048,
    IsInline = 8192,
    IsHidden = 8,
    IsGenericRoutine = 4096,
    IsPinned = 16384,
    IsFinal = 32768
  }

  /// <summary>
  /// AllBuild is 59903, which is 0xE9FF and sets bits 0–8, 11 and 13–15; it shares no bit with
  /// Debug 512, Release 1024 or Optimize 4096, so AllBuild &amp; Debug is 0.
  /// </summary>
  [Flags]
  public enum BuildFlags : ushort
  {
    Debug = 512,
    Release = 1024,
    Optimize = 4096,
    AllBuild = 59903
  }
  [Flags]
  public enum ReadOptions : ushort
  {
    AllowPartial = 512,
    AllowNested = 1024
  }

  [Flags]
  public enum ValueFlags : ushort
  {
    IsConst = 1,
    IsStatic = 2,
    IsReadOnly = 4,
    IsVolatile = 8,
    IsExported = 16,
    IsHidden = 32
  }

  /// <summary>
  /// Bits 0–2, read through MaskAll or the equal IsFlagsMask, hold one value from 0 to 6 (None,
  /// Special, Abstract, Sealed, Partial, Static, ReadOnly), so IsSealed (3) has the bits of
  /// IsSpecial and IsAbstract. IsNested (24) is IsHiddenElement 8 plus IsCompilerGenerated 16, and
  /// IsObsolete and IsDeprecated share 32. VisibilityMask 196608 covers bits 16–17 (Internal 65536,
  /// Protected 131072). For example, IsStatic|IsInternal is 65541; &amp; 7 gives 5 and &amp; 196608
  /// gives 65536.
  /// </summary>
  [Flags]
  public enum ElementFlags : uint
  {
    MaskAll = 7u,
    None = 0u,
    IsSpecial = 1u,
    IsAbstract = 2u,
    IsSealed = 3u,
    IsPartial = 4u,
    IsStatic = 5u,
    IsReadOnly = 6u,
    IsFlagsMask = 7u,
    IsNested = 24u,
    Plain = 0u,
    IsHiddenElement = 8u,
    IsCompilerGenerated = 16u,
    IsObsolete = 32u,
    Empty = 0u,
    IsDeprecated = 32u,
    IsExported = 128u,
    IsMarshaled = 256u,
    IsExtern = 1024u,
    IsUnsafe = 4096u,
    IsOverride = 8192u,
    VisibilityMask = 196608u,
    VisibilityNone = 0u,
    IsInternal = 65536u,
    IsProtected = 131072u,
    IsGeneric = 1048576u,
    IsInline = 2048u,
    IsRequired = 262144u
  }
  public enum StreamKind : uint
  {
    Primary = 0u,
    Secondary = 1u
  }

  /// <summary>
  /// Each overload is chosen at compile time from the argument's declared type (gh, gk, ᶀ, aq or
  /// RawArrayInfo), not from its runtime type.
  /// </summary>
  internal interface IScopeSerializer
  {
    void WriteHeader(gh body);
    void WriteHeader(gk member);
    void WriteDeclaration(ᶀ property);
    void WriteDeclaration(aq scope);
    void WriteReference(RawArrayInfo info);
    void WriteReference(aq scope);
    void WriteBody(aq scope);
    void WriteBody(gk member);
    void WriteBody(ᶀ property);
    void WriteScope(aq scope);
  }

  /// <summary>
  /// The values run from 2 to 23, with gaps at 15, 20 and 21, and no member is 0 or 1; a code is
  /// identified by its number.
  /// </summary>
  public enum ErrorCode : int
  {
    Error2 = 2,
    Error3 = 3,
    Error4 = 4,
    Error5 = 5,
    Error6 = 6,
    Error7 = 7,
    Error8 = 8,
    Error9 = 9,
    Error10 = 10,
    Error11 = 11,
    Error12 = 12,
    Error13 = 13,
    Error14 = 14,
    Error16 = 16,
    Error17 = 17,
    Error18 = 18,
    Error19 = 19,
    Error22 = 22,
    Error23 = 23
  }

  /// <summary>
  /// The values rise with severity from Hint 0 to Error 3, so an ordered comparison such as level
  /// &gt;= Warning selects both warnings and errors.
  /// </summary>
  public enum SeverityLevel : int
  {
    Hint = 0,
    Info = 1,
    Warning = 2,
    Error = 3
  }

  public enum LookupMode : int
  {
    Exact = 0,
    Prefix = 1,
    Fuzzy = 2
  }
}

namespace Ӗ
{
  /// <summary>
  /// A ComImport interface based on IUnknown, so the runtime calls each method by its vtable slot
  /// in declaration order; the 24 members must keep this order and count, and the Guid must match
  /// the native interface. PreserveSig on every member returns the native HRESULT as an int instead
  /// of throwing. Callers must check each result themselves, where 0 means success.
  /// </summary>
  [System.Runtime.InteropServices.ComImport]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [System.Runtime.InteropServices.Guid("ED14AA72-78E2-4884-84E2-334293AE5214")]
  public interface ISymUnmanagedWriter
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineDocument(string url, ref System.Guid language, ref System.Guid languageVendor, ref System.Guid documentType, out 㯋 documentWriter);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int SetUserEntryPoint(uint entryMethod);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int OpenMethod(uint method);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int CloseMethod();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int OpenScope(uint startOffset, out uint scopeId);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int CloseScope(uint endOffset);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int SetScopeRange(uint scopeId, uint startOffset, uint endOffset);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineLocalVariable(string name, uint attributes, uint signatureSize, byte[] signature, uint addressKind, uint address1, uint address2, uint address3, uint startOffset, uint endOffset);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineParameter(string name, uint attributes, uint sequence, uint addressKind, uint address1, uint address2, uint address3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineField(uint parent, string name, uint attributes, uint signatureSize, byte[] signature, uint addressKind, uint address1, uint address2, uint address3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineGlobalVariable(string name, uint attributes, uint signatureSize, byte[] signature, uint addressKind, uint address1, uint address2, uint address3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int Close();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int SetSymAttribute(uint parent, string name, uint dataSize, byte[] data);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int OpenNamespace(string name);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int CloseNamespace();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int UsingNamespace(string fullName);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int SetMethodSourceRange(㯋 startDocument, uint startLine, uint startColumn, 㯋 endDocument, uint endLine, uint endColumn);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int Initialize([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object emitter, string fileName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object stream, bool fullBuild);
    /// <summary>
    /// SizeParamIndex = 1 refers to dataSize, the second parameter, so the marshaler sizes the data
    /// array from dataSize; actualSize and the ImageDebugDirectory come back as out values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int GetDebugInfo(out ImageDebugDirectory directory, uint dataSize, out uint actualSize, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] data);
    /// <summary>
    /// All five arrays use SizeParamIndex = 1, the count parameter, so count entries are marshaled
    /// from each. With count 3, for example, three offsets, three lines, three columns, three end
    /// lines and three end columns are passed, one set per sequence point.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineSequencePoints(㯋 document, uint count, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] offsets, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] lines, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] columns, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] endLines, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] endColumns);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int RemapToken(uint oldToken, uint newToken);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int Initialize2([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object emitter, string tempFileName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object stream, bool fullBuild, string finalFileName);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineConstant(string name, object value, uint signatureSize, byte[] signature);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int Abort();
  }
  /// <summary>
  /// Sequential layout with Pack = 2 keeps the fields in their declared order. The sizes add to 28
  /// bytes (four each, except the two ushort version fields), and the native side fills this struct
  /// through GetDebugInfo's out parameter.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
  public struct ImageDebugDirectory
  {
    private uint Characteristics;
    private uint TimeDateStamp;
    private ushort MajorVersion;
    private ushort MinorVersion;
    private uint Type;
    private uint SizeOfData;
    private uint AddressOfRawData;
    private uint PointerToRawData;
  }

  /// <summary>
  /// Declared without a base interface, so it repeats the 24 methods of ISymUnmanagedWriter as
  /// parameterless void placeholders that fill the same vtable slots. The three real methods then
  /// land in the slots after them. The placeholders only reserve positions and are not for calling,
  /// and their order must match ISymUnmanagedWriter exactly.
  /// </summary>
  [System.Runtime.InteropServices.ComImport]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [System.Runtime.InteropServices.Guid("0B97726E-9E6D-4f05-9A26-424022093CAA")]
  public interface ISymUnmanagedWriter2
  {
    void DefineDocument();
    void SetUserEntryPoint();
    void OpenMethod();
    void CloseMethod();
    void OpenScope();
    void CloseScope();
    void SetScopeRange();
    void DefineLocalVariable();
    void DefineParameter();
    void DefineField();
    void DefineGlobalVariable();
    void Close();
    void SetSymAttribute();
    void OpenNamespace();
    void CloseNamespace();
    void UsingNamespace();
    void SetMethodSourceRange();
    void Initialize();
    void GetDebugInfo();
    void DefineSequencePoints();
    void RemapToken();
    void Initialize2();
    void DefineConstant();
    void Abort();
    /// <summary>
    /// Unlike DefineLocalVariable, which takes signature bytes and their size, these methods take a
    /// single uint signatureToken.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineLocalVariable2(string name, uint attributes, uint signatureToken, uint addressKind, uint address1, uint address2, uint address3, uint startOffset, uint endOffset);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineGlobalVariable2(string name, uint attributes, uint signatureToken, uint addressKind, uint address1, uint address2, uint address3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    int DefineConstant2(string name, object value, uint signatureToken);
  }

  /// <summary>
  /// Also a ComImport IUnknown interface called by slot in declaration order, so its members must
  /// not be reordered. No member has PreserveSig, so a failing HRESULT is thrown as an exception,
  /// and each uint return value is the native method's final out parameter. The nint parameters are
  /// raw pointers to names, signatures, values or arrays, and the memory they point at must stay
  /// valid and fixed for the whole call.
  /// </summary>
  [System.Runtime.InteropServices.ComImport]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [System.Runtime.InteropServices.Guid("BA3FEE4C-ECB9-4e41-83B7-183FA41CD859")]
  internal interface IMetaDataEmit
  {
    void SetModuleProps(string name);
    void DefineResource(string fileName, uint flags);
    void SaveToStream(nint stream, uint flags);
    uint GetSaveSize(uint saveKind);
    uint DefineTypeDef(nint name, uint flags, uint extends, nint implements);
    uint DefineNestedType(nint name, uint flags, uint extends, nint implements, uint encloser);
    void SetHandler([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object handler);
    uint DefineMethod(uint typeDef, nint name, uint flags, nint signature, uint signatureSize, uint codeRva, uint implFlags);
    void DefineMethodImpl(uint typeDef, uint body, uint declaration);
    uint DefineTypeRefByName(uint resolutionScope, nint name);
    uint DefineImportType(nint assemblyImport, nint hashValue, uint hashSize, 㴇 import, uint typeDefImport, nint assemblyEmit);
    uint DefineMemberRef(uint importToken, string name, nint signature, uint signatureSize);
    uint DefineImportMember(nint assemblyImport, nint hashValue, uint hashSize, 㴇 import, uint member, nint assemblyEmit, uint parent);
    uint DefineEvent(uint typeDef, string eventName, uint flags, uint eventType, uint addOn, uint removeOn, uint fire, nint otherMethods);
    void SetClassLayout(uint typeDef, uint packSize, nint fieldOffsets, uint classSize);
    void DeleteClassLayout(uint typeDef);
    void SetFieldMarshal(uint token, nint nativeType, uint nativeTypeSize);
    void DeleteFieldMarshal(uint token);
    uint DefinePermissionSet(uint token, uint action, nint permission, uint permissionSize);
    void SetRVA(uint method, uint rva);
    uint GetTokenFromSig(nint signature, uint signatureSize);
    uint DefineModuleRef(string name);
    void SetParent(uint memberRef, uint token);
    uint GetTokenFromTypeSpec(nint signature, uint signatureSize);
    void SaveToMemory(nint data, uint dataSize);
    uint DefineUserString(string value, uint length);
    void DeleteToken(uint token);
    void SetMethodProps(uint method, uint flags, uint codeRva, uint implFlags);
    void SetTypeDefProps(uint typeDef, uint flags, uint extends, nint implements);
    void SetEventProps(uint eventToken, uint flags, uint eventType, uint addOn, uint removeOn, uint fire, nint otherMethods);
    uint SetPermissionSetProps(uint token, uint action, nint permission, uint permissionSize);
    void DefinePinvokeMap(uint token, uint mappingFlags, string importName, uint importDll);
    void SetPinvokeMap(uint token, uint mappingFlags, string importName, uint importDll);
    void DeletePinvokeMap(uint token);
    uint DefineCustomAttribute(uint owner, uint type, nint value, uint valueSize);
    void SetCustomAttributeValue(uint attribute, nint value, uint valueSize);
    uint DefineField(uint typeDef, string name, uint flags, nint signature, uint signatureSize, uint constantType, nint value, uint valueLength);
    uint DefineProperty(uint typeDef, string name, uint flags, nint signature, uint signatureSize, uint constantType, nint value, uint valueLength, uint setter, uint getter, nint otherMethods);
    uint DefineParam(uint method, uint sequence, string name, uint flags, uint constantType, nint value, uint valueLength);
    void SetFieldProps(uint field, uint flags, uint constantType, nint value, uint valueLength);
    void SetPropertyProps(uint property, uint flags, uint constantType, nint value, uint valueLength, uint setter, uint getter, nint otherMethods);
    void SetParamProps(uint parameter, string name, uint flags, uint constantType, nint value, uint valueLength);
    uint DefineSecurityAttributeSet(uint owner, nint attributes, uint attributeCount);
    void ApplyEditAndContinue([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object import);
    uint TranslateSigWithScope(nint assemblyImport, nint hashValue, uint hashSize, 㴇 import, nint signature, uint signatureSize, nint assemblyEmit, IMetaDataEmit emit, nint translatedSignature, uint translatedSignatureMax);
    void SetMethodImplFlags(uint method, uint implFlags);
    void SetFieldRVA(uint field, uint rva);
    void Merge(㴇 import, nint hostMapToken, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object handler);
    void MergeEnd();
  }
}
