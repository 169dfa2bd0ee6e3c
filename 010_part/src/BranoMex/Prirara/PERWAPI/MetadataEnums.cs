/*
 * Lists the numeric codes of a metadata and IL writer: CIL opcodes grouped by operand kind, table
 * and coded index kinds, and the attribute flag sets for types, fields, methods, parameters and
 * platform imports. Many members carry only their number as a name, so such a value is read from
 * its number. Several opcodes appear in more than one enum with the same value, because each enum
 * groups opcodes by the operand they take. Some [Flags] enums mix single bits with small multi-bit
 * field values, and those must be compared as whole values rather than tested bit by bit.
 */
namespace BranoMex.Prirara.PERWAPI;

/// <summary>
/// These are opcodes without an operand, and a named member's value is its CIL opcode number, such
/// as ret = 42 (0x2A).
/// </summary>
public enum ILCode : int {
  nop = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  ldnull = 20,
  Value21 = 21,
  Value22 = 22,
  Value23 = 23,
  Value24 = 24,
  Value25 = 25,
  Value26 = 26,
  Value27 = 27,
  Value28 = 28,
  Value29 = 29,
  Value30 = 30,
  dup = 37,
  pop = 38,
  ret = 42,
  ldind_i1 = 70,
  ldind_u1 = 71,
  ldind_i2 = 72,
  ldind_u2 = 73,
  ldind_i4 = 74,
  ldind_u4 = 75,
  ldind_i8 = 76,
  ldind_i = 77,
  ldind_r4 = 78,
  ldind_r8 = 79,
  ldind_ref = 80,
  stind_ref = 81,
  stind_i1 = 82,
  stind_i2 = 83,
  stind_i4 = 84,
  stind_i8 = 85,
  stind_r4 = 86,
  stind_r8 = 87,
  add = 88,
  sub = 89,
  mul = 90,
  div = 91,
  div_un = 92,
  rem = 93,
  rem_un = 94,
  and = 95,
  or = 96,
  xor = 97,
  shl = 98,
  shr = 99,
  shr_un = 100,
  neg = 101,
  not = 102,
  conv_i1 = 103,
  conv_i2 = 104,
  conv_i4 = 105,
  conv_i8 = 106,
  conv_r4 = 107,
  conv_r8 = 108,
  conv_u4 = 109,
  conv_u8 = 110,
  Value118 = 118,
  /// <summary>
  /// The @ lets the C# keyword serve as a member name; the value is still throw, 122 (0x7A).
  /// </summary>
  @throw = 122,
  Value130 = 130,
  Value131 = 131,
  Value132 = 132,
  Value133 = 133,
  Value134 = 134,
  Value135 = 135,
  Value136 = 136,
  Value137 = 137,
  Value138 = 138,
  Value139 = 139,
  Value142 = 142,
  ldelem_i1 = 144,
  ldelem_u1 = 145,
  ldelem_i2 = 146,
  ldelem_u2 = 147,
  ldelem_i4 = 148,
  ldelem_u4 = 149,
  ldelem_i8 = 150,
  ldelem_i = 151,
  ldelem_r4 = 152,
  ldelem_r8 = 153,
  ldelem_ref = 154,
  stelem_i = 155,
  stelem_i1 = 156,
  stelem_i2 = 157,
  stelem_i4 = 158,
  stelem_i8 = 159,
  stelem_r4 = 160,
  stelem_r8 = 161,
  stelem_ref = 162,
  Value179 = 179,
  Value180 = 180,
  Value181 = 181,
  Value182 = 182,
  Value183 = 183,
  Value184 = 184,
  Value185 = 185,
  Value186 = 186,
  Value195 = 195,
  conv_u2 = 209,
  conv_u1 = 210,
  conv_i = 211,
  Value212 = 212,
  Value213 = 213,
  add_ovf = 214,
  add_ovf_un = 215,
  mul_ovf = 216,
  mul_ovf_un = 217,
  sub_ovf = 218,
  sub_ovf_un = 219,
  endfinally = 220,
  stind_i = 223,
  conv_u = 224,
  /// <summary>
  /// From here on the values are two-byte opcodes with the 0xFE prefix in the high byte, so ceq is
  /// 0xFE01 = 65025.
  /// </summary>
  Value65024 = 65024,
  ceq = 65025,
  cgt = 65026,
  cgt_un = 65027,
  clt = 65028,
  clt_un = 65029,
  Value65039 = 65039,
  endfilter = 65041,
  @volatile = 65043,
  Value65044 = 65044,
  Value65047 = 65047,
  Value65048 = 65048,
  rethrow = 65050,
  Value65053 = 65053,
  Value65054 = 65054,
}

public enum ModifierFlags : int {
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
  Value8 = 8,
  Value16 = 16,
  Value32 = 32,
}

public enum ConstantKind : int {
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  Value14 = 14,
  Value15 = 15,
}

/// <summary>
/// Backed by byte, so every member and any value cast to this type lies between 0 and 255.
/// </summary>
public enum ElementTypeCode : byte {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  Value14 = 14,
  Value15 = 15,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  Value20 = 20,
  Value21 = 21,
  Value22 = 22,
  Value24 = 24,
  Value25 = 25,
  Value27 = 27,
  Value28 = 28,
  Value29 = 29,
  Value30 = 30,
  Value31 = 31,
  Value32 = 32,
  Value33 = 33,
  Value64 = 64,
  Value65 = 65,
  Value69 = 69,
  Value80 = 80,
}

public enum StringKind : int {
  Value1 = 1,
  WindowsGui = 2,
  WindowsConsole = 3,
  Value5 = 5,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
}

public enum Direction : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
}

public enum HeapFlags : int {
  Value1 = 1,
  Value2 = 2,
  Value8 = 8,
  Value65536 = 65536,
}

public enum HashAlgorithmId : int {
  Value0 = 0,
  Value32772 = 32772,
}

public enum MetadataTable : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  Value14 = 14,
  Value15 = 15,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  Value20 = 20,
  Value21 = 21,
  Value22 = 22,
  Value23 = 23,
  Value24 = 24,
  Value25 = 25,
  Value26 = 26,
  Value27 = 27,
  Value28 = 28,
  Value29 = 29,
  Value30 = 30,
  Value31 = 31,
  Value32 = 32,
  Value33 = 33,
  Value34 = 34,
  Value35 = 35,
  Value36 = 36,
  Value37 = 37,
  Value38 = 38,
  Value39 = 39,
  Value40 = 40,
  Value41 = 41,
  Value42 = 42,
  Value43 = 43,
  Value44 = 44,
  Value45 = 45,
}

/// <summary>
/// Internal, like IndexKind and SectionKind, so only code in this assembly can name it.
/// </summary>
internal enum CodedIndexKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
}

internal enum IndexKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
}

[System.Flags]
public enum GenericParamFlags : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value16 = 16,
  Value32 = 32,
  Value96 = 96,
}

/// <summary>
/// Visibility members such as NestedPublic (2) and NestedAssembly (5) are whole values of the low
/// bits, not single bits; 5 holds the bits of 1 and 4, so test them by equality.
/// </summary>
[System.Flags]
public enum TypeDefFlags : int {
  Value0 = 0,
  Value1 = 1,
  NestedPublic = 2,
  Value3 = 3,
  Value4 = 4,
  NestedAssembly = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  ExplicitLayout = 16,
  Value32 = 32,
  /// <summary>
  /// Combined with Sealed (256) it makes StaticClass, 128 | 256 = 384.
  /// </summary>
  Abstract = 128,
  Value129 = 129,
  Sealed = 256,
  Value257 = 257,
  Value1024 = 1024,
  Value2048 = 2048,
  Import = 4096,
  Serializable = 8192,
  UnicodeClass = 65536,
  AutoClass = 131072,
  Value1048576 = 1048576,
  /// <summary>
  /// A class of static members only: abstract and sealed.
  /// </summary>
  StaticClass = Abstract | Sealed,
}

public enum NativeTypeKind : int {
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  Value14 = 14,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  Value22 = 22,
  Value23 = 23,
  Value36 = 36,
  Value80 = 80,
}

public enum VariantKind : int {
  Value1 = 1,
  Value2 = 2,
  Value3 = 3,
  Value4 = 4,
  Value5 = 5,
  Value6 = 6,
  Value7 = 7,
  Value8 = 8,
  Value9 = 9,
  Value10 = 10,
  Value11 = 11,
  Value12 = 12,
  Value13 = 13,
  Value14 = 14,
  Value15 = 15,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  Value20 = 20,
  Value21 = 21,
  Value22 = 22,
  Value23 = 23,
  Value24 = 24,
  Value25 = 25,
  Value26 = 26,
  Value27 = 27,
  Value28 = 28,
  Value29 = 29,
  Value30 = 30,
  Value31 = 31,
  Value32 = 32,
  Value33 = 33,
  Value34 = 34,
  Value35 = 35,
  Value36 = 36,
  Value37 = 37,
  Value38 = 38,
  Value40 = 40,
  Value42 = 42,
  Value43 = 43,
  Value44 = 44,
  Value45 = 45,
}

[System.Flags]
public enum SemanticsFlags : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
}

/// <summary>
/// Assembly (3) and Public (6) are access values sharing the low bits, so Public contains the bits
/// of Value2 and Value4 and must be compared as a whole.
/// </summary>
[System.Flags]
public enum FieldDefFlags : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Assembly = 3,
  Value4 = 4,
  Value5 = 5,
  Public = 6,
  Static = 16,
  Value22 = 22,
  Value32 = 32,
  Value64 = 64,
  NotSerialized = 128,
  Value512 = 512,
  Value1024 = 1024,
  HasFieldRVA = 256,
}

/// <summary>
/// ldc_i4_s is 31 (0x1F), and the members from 65033 on are 0xFE-prefixed two-byte codes.
/// </summary>
public enum ILIndexedCode : int {
  Value14 = 14,
  Value15 = 15,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  ldc_i4_s = 31,
  Value32 = 32,
  Value65033 = 65033,
  Value65034 = 65034,
  Value65035 = 65035,
  Value65036 = 65036,
  Value65037 = 65037,
  Value65038 = 65038,
  Value65042 = 65042,
}

public enum ILOperandCode : int {
  Value33 = 33,
  Value34 = 34,
  Value35 = 35,
  Value41 = 41,
  Value69 = 69,
  Value114 = 114,
}

/// <summary>
/// These opcodes take a field operand. ldtoken, 208 (0xD0), recurs in ILMethodRefCode and
/// ILTypeCode with the same number, so the enum it is taken from tells the operand kind.
/// </summary>
public enum ILFieldCode : int {
  ldfld = 123,
  ldflda = 124,
  stfld = 125,
  ldsfld = 126,
  ldsflda = 127,
  stsfld = 128,
  ldtoken = 208,
}

public enum ILMethodRefCode : int {
  Value39 = 39,
  call = 40,
  callvirt = 111,
  newobj = 115,
  ldtoken = 208,
  /// <summary>
  /// ldftn and ldvirtftn are two-byte codes, 0xFE06 and 0xFE07.
  /// </summary>
  ldftn = 65030,
  ldvirtftn = 65031,
}

/// <summary>
/// These opcodes take a type operand. constrained (0xFE16) is a prefix for the callvirt that
/// follows, and sizeof is 0xFE1C.
/// </summary>
public enum ILTypeCode : int {
  Value112 = 112,
  ldobj = 113,
  castclass = 116,
  isinst = 117,
  unbox = 121,
  stobj = 129,
  box = 140,
  newarr = 141,
  ldelema = 143,
  ldelem = 163,
  Value164 = 164,
  unbox_any = 165,
  refanyval = 194,
  mkrefany = 198,
  ldtoken = 208,
  initobj = 65045,
  constrained = 65046,
  @sizeof = 65052,
}

public enum ILBranchCode : int {
  Value43 = 43,
  Value44 = 44,
  Value45 = 45,
  Value46 = 46,
  Value47 = 47,
  Value48 = 48,
  Value49 = 49,
  Value50 = 50,
  Value51 = 51,
  Value52 = 52,
  Value53 = 53,
  Value54 = 54,
  Value55 = 55,
  /// <summary>
  /// br to blt_un are the long branch forms with a four-byte offset, 0x38 to 0x44, and leave at 221
  /// (0xDD) exits a protected block.
  /// </summary>
  br = 56,
  brfalse = 57,
  brtrue = 58,
  beq = 59,
  bge = 60,
  bgt = 61,
  ble = 62,
  blt = 63,
  bne_un = 64,
  bge_un = 65,
  bgt_un = 66,
  ble_un = 67,
  blt_un = 68,
  leave = 221,
  Value222 = 222,
}

internal enum SectionKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
}

/// <summary>
/// Private through Public (1 to 6) are access values in the low three bits. Public, 6, shares bits
/// with Family (4) and FamANDAssem (2), so compare the access value as a whole rather than AND with
/// one member.
/// </summary>
[System.Flags]
public enum MethodDefFlags : int {
  Value0 = 0,
  Private = 1,
  FamANDAssem = 2,
  Assembly = 3,
  Family = 4,
  FamORAssem = 5,
  Public = 6,
  Static = 16,
  Value22 = 22,
  Final = 32,
  Value54 = 54,
  Virtual = 64,
  Value65 = 65,
  Value70 = 70,
  HideBySig = 128,
  NewSlot = 256,
  Abstract = 1024,
  SpecialName = 2048,
  RTSpecialName = 4096,
  Value6144 = 6144,
  Value32768 = 32768,
}

/// <summary>
/// The code type is flags &amp; CodeTypeMask, which gives IL 0, Native 1, OPTIL 2 or Runtime 3; the
/// remaining members are single bits above that field.
/// </summary>
[System.Flags]
public enum MethodImplFlags : int {
  IL = 0,
  Native = 1,
  OPTIL = 2,
  Runtime = 3,
  Value4 = 4,
  Value16 = 16,
  PreserveSig = 128,
  Value4096 = 4096,
  Value32 = 32,
  Value32Alias = 32,
  Value8 = 8,
  CodeTypeMask = 3,
}

[System.Flags]
public enum ParamDefFlags : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
  Value8 = 8,
  Value16 = 16,
}

public enum FixupKind : int {
  Value31 = 31,
  Value32 = 32,
}

/// <summary>
/// The character set values Ansi 2, Unicode 4 and Auto 6 share one two-bit field, with Auto setting
/// both bits. Calling conventions are multiples of 256, so StdCall, 768, holds the bits of Winapi
/// and Cdecl and must be compared, not bit-tested.
/// </summary>
[System.Flags]
public enum ImportFlags : int {
  None = 0,
  Ansi = 2,
  Unicode = 4,
  Auto = 6,
  SupportsLastError = 64,
  Winapi = 256,
  Cdecl = 512,
  StdCall = 768,
  ThisCall = 1024,
  FastCall = 1280,
}

/// <summary>
/// Takes a method definition and an untyped state object and returns an unsigned 32-bit result.
/// </summary>
public delegate uint MethodTokenCallback(BranoMex.Prirara.PERWAPI.MethodDef method, object state);

public enum LoadMode : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
}

public enum ManifestFlags : int {
  Value1 = 1,
  Value256 = 256,
  Value32768 = 32768,
  Value16384 = 16384,
}

[System.Flags]
public enum OutputFlags : int {
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
  Value8 = 8,
  Value16 = 16,
  Value32 = 32,
}
