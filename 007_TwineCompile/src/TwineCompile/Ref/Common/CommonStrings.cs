/*
 * Shared string constants for build conditions, item-group, task, property and event names,
 * project-type values and file extensions that other code can match against.
 */
namespace TwineCompile.Ref.Common
{
	public class CommonStrings
	{
		// Build execution conditions
		public const string BE_ALWAYS = "Always";
		public const string BE_OUTOFDATE = "OutOfDate";

		// Predefined item groups
		public const string COMPILE = "Compile";
		public const string FORM = "Form";
		/// <summary>
		/// A format string with a {0} placeholder; used as-is, the braces stay in the item-group
		/// name.
		/// </summary>
		public const string DEPENDENT = "Dependent{0}";
		public const string RESFILES = "ResFiles";
		public const string OBJFILES = "ObjFiles";

		// Predefined task names
		public const string ILINK = "ilink32";
		public const string TLIB = "tlib";

		// Predefined properties
		public const string PE_PERSONALITY = "Elrevia.Personality";
		public const string PE_PROJECTTYPE = "Elrevia.ProjectType";

		// PE Project types
		public const string PT_NONE = "None";
		/// <summary>
		/// The PT_ strings share no common prefix or suffix, so each project type must be matched
		/// by its full string.
		/// </summary>
		public const string PT_CPP_GUI = "CppGuiApplication";
		public const string PT_CPP_CONSOLE = "CppConsoleApplication";
		public const string PT_CPP_LIB = "CppStaticLibrary";
		public const string PT_CPP_DLL = "CppDynamicLibrary";
		public const string PT_CPP_PKG = "CppPackage";
		public const string PT_CPP_AXDLL = "CppActiveLibrary";
		public const string PT_CPP_VCDLL = "VCppStyleDll";
		public const string PT_CPP_VCL = "CppVCLApplication";

		// Event names
		public const string PREBUILD = "PreBuildEvent";
		public const string PRELINK = "PreLinkEvent";
		public const string POSTBUILD = "PostBuildEvent";

		// Extensions
		public const string EXT_C = ".c";
		/// <summary>
		/// Each extension keeps its leading dot, the form Path.GetExtension returns; case still
		/// matters unless an ignore-case comparison is used.
		/// </summary>
		public const string EXT_CC = ".cc";
		public const string EXT_CPP = ".cpp";
		public const string EXT_HPP = ".hpp";
		public const string EXT_RC = ".rc";
		public const string EXT_RES = ".res";
		public const string EXT_DFM = ".dfm";
		public const string EXT_DPK = ".dpk";
		public const string EXT_DPR = ".dpr";
		public const string EXT_ASM = ".asm";
		public const string EXT_OBJ = ".obj";
		public const string EXT_LIB = ".lib";
		public const string EXT_DCU = ".dcu";
		public const string EXT_PAS = ".pas";
		public const string EXT_BPI = ".bpi";
		public const string EXT_DCP = ".dcp";
		public const string EXT_XREF = ".xrf";
		public const string EXT_LST = ".lst";
	}
}
