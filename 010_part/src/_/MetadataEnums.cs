namespace ዡ;

/// <summary>
/// The codes fall into two bands: single values up to 224, and values from 65024 up. Those above
/// 255 do not fit in a byte, so any narrowing to byte loses their high bits. For example, 65024
/// becomes 0.
/// </summary>
public enum ILCode : int {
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
  Value37 = 37,
  Value38 = 38,
  Value42 = 42,
  Value70 = 70,
  Value71 = 71,
  Value72 = 72,
  Value73 = 73,
  Value74 = 74,
  Value75 = 75,
  Value76 = 76,
  Value77 = 77,
  Value78 = 78,
  Value79 = 79,
  Value80 = 80,
  Value81 = 81,
  Value82 = 82,
  Value83 = 83,
  Value84 = 84,
  Value85 = 85,
  Value86 = 86,
  Value87 = 87,
  Value88 = 88,
  Value89 = 89,
  Value90 = 90,
  Value91 = 91,
  Value92 = 92,
  Value93 = 93,
  Value94 = 94,
  Value95 = 95,
  Value96 = 96,
  Value97 = 97,
  Value98 = 98,
  Value99 = 99,
  Value100 = 100,
  Value101 = 101,
  Value102 = 102,
  Value103 = 103,
  Value104 = 104,
  Value105 = 105,
  Value106 = 106,
  Value107 = 107,
  Value108 = 108,
  Value109 = 109,
  Value110 = 110,
  Value118 = 118,
  Value122 = 122,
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
  Value144 = 144,
  Value145 = 145,
  Value146 = 146,
  Value147 = 147,
  Value148 = 148,
  Value149 = 149,
  Value150 = 150,
  Value151 = 151,
  Value152 = 152,
  Value153 = 153,
  Value154 = 154,
  Value155 = 155,
  Value156 = 156,
  Value157 = 157,
  Value158 = 158,
  Value159 = 159,
  Value160 = 160,
  Value161 = 161,
  Value162 = 162,
  Value179 = 179,
  Value180 = 180,
  Value181 = 181,
  Value182 = 182,
  Value183 = 183,
  Value184 = 184,
  Value185 = 185,
  Value186 = 186,
  Value195 = 195,
  Value209 = 209,
  Value210 = 210,
  Value211 = 211,
  Value212 = 212,
  Value213 = 213,
  Value214 = 214,
  Value215 = 215,
  Value216 = 216,
  Value217 = 217,
  Value218 = 218,
  Value219 = 219,
  Value220 = 220,
  Value223 = 223,
  Value224 = 224,
  /// <summary>
  /// Start of the band that needs more than one byte.
  /// </summary>
  Value65024 = 65024,
  Value65025 = 65025,
  Value65026 = 65026,
  Value65027 = 65027,
  Value65028 = 65028,
  Value65029 = 65029,
  Value65039 = 65039,
  Value65041 = 65041,
  Value65043 = 65043,
  Value65044 = 65044,
  Value65047 = 65047,
  Value65048 = 65048,
  Value65050 = 65050,
  Value65053 = 65053,
  Value65054 = 65054,
}

/// <summary>
/// Each member is a single bit, so the values can be OR-ed together even though the enum has no
/// Flags attribute.
/// </summary>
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
/// The underlying type is byte, so any value must be between 0 and 255. The gaps at 23, 26 and 34
/// to 63 leave unnamed values that still cast without error.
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

/// <summary>
/// Bit values, but without the Flags attribute ToString prints a combined value as a number, not as
/// a list of names.
/// </summary>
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

/// <summary>
/// Dense from 0 to 45, so the value can index a 46-entry array.
/// </summary>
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

/// <summary>
/// Value3 and Value96 are combinations of other bits: 3 is 1|2 and 96 is 32|64. HasFlag(Value3) is
/// true only when both bits are set.
/// </summary>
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
/// Several members are combinations or multi-bit values: 3 is 1|2, 129 is 128|1 and 257 is 256|1. A
/// mask test against them needs every bit set, and ToString may print a combination of names for
/// one value.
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
/// 22 is 16|4|2 and 3, 5 and 6 are combinations of the low bits, so testing one of these with
/// HasFlag needs all of its bits.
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
/// Codes that carry an index operand; some values also appear in ILBranchCode's neighbours. The
/// sets are kept apart by type, not by value.
/// </summary>
public enum ILIndexedCode : int {
  Value14 = 14,
  Value15 = 15,
  Value16 = 16,
  Value17 = 17,
  Value18 = 18,
  Value19 = 19,
  Value31 = 31,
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

public enum ILFieldCode : int {
  Value123 = 123,
  Value124 = 124,
  Value125 = 125,
  Value126 = 126,
  Value127 = 127,
  Value128 = 128,
  /// <summary>
  /// 208 appears in this enum, ILMethodRefCode and ILTypeCode, so a raw 208 cannot be mapped back
  /// to one of these enums on its value alone.
  /// </summary>
  Value208 = 208,
}

public enum ILMethodRefCode : int {
  Value39 = 39,
  Value40 = 40,
  Value111 = 111,
  Value115 = 115,
  Value208 = 208,
  Value65030 = 65030,
  Value65031 = 65031,
}

public enum ILTypeCode : int {
  Value112 = 112,
  Value113 = 113,
  Value116 = 116,
  Value117 = 117,
  Value121 = 121,
  Value129 = 129,
  Value140 = 140,
  Value141 = 141,
  Value143 = 143,
  Value163 = 163,
  Value164 = 164,
  Value165 = 165,
  Value194 = 194,
  Value198 = 198,
  Value208 = 208,
  Value65045 = 65045,
  Value65046 = 65046,
  Value65052 = 65052,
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
  Value56 = 56,
  Value57 = 57,
  Value58 = 58,
  Value59 = 59,
  Value60 = 60,
  Value61 = 61,
  Value62 = 62,
  Value63 = 63,
  Value64 = 64,
  Value65 = 65,
  Value66 = 66,
  Value67 = 67,
  Value68 = 68,
  Value221 = 221,
  Value222 = 222,
}

internal enum SectionKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  Value4 = 4,
}

/// <summary>
/// Mixed bit and multi-bit values: 54 is 32|16|4|2, 6144 is 4096|2048 and 70 is 64|4|2. Check a
/// multi-bit member by comparing the masked result to the whole value.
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
  Value16 = 16,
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
  /// <summary>
  /// Value32 and Value32Alias share 32; Enum.GetName or ToString may return either name, so do not
  /// compare names.
  /// </summary>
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
/// 6 is 4|2, 768 is 512|256 and 1280 is 1024|256, so these are combinations, not separate bits.
/// </summary>
[System.Flags]
public enum ImportFlags : int {
  Value2 = 2,
  Value4 = 4,
  Value6 = 6,
  Value64 = 64,
  Value256 = 256,
  Value512 = 512,
  Value768 = 768,
  Value1024 = 1024,
  Value1280 = 1280,
}

public delegate uint MethodTokenCallback(BranoMex.Prirara.PERWAPI.MethodDef method, object state);

public enum LoadMode : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
}

/// <summary>
/// Members are listed out of numeric order and there is no zero member, so default(ManifestFlags)
/// has no name.
/// </summary>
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
