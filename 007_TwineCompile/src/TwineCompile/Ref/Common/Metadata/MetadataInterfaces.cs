/*
 * COM-visible read-only views of tool metadata: a manager loads or looks up an IToolMetadata,
 * which exposes options, nested option groups and input parameters, and each option exposes its
 * argument, value list, parent and children.
 */
using System.Runtime.InteropServices;

namespace TwineCompile.Ref.Common.Metadata
{
	/// <summary>
	/// Every member in these interfaces is a method rather than a property, including plain values
	/// such as Name and Description.
	/// </summary>
	[ComVisible(true)]
	[Guid("BA1187A5-2561-4ed7-96E6-AA674C752508")]
	public interface IArgumentValueList
	{
		string Description();
		string LongDescription();
		string EnabledText();
		string Value();
	}

	[ComVisible(true)]
	[Guid("731DC45C-08E7-41d2-A4EE-2C06F70B080C")]
	public interface IOptionArgument
	{
		string Description();
		string ValueSeparator();
		string Separator();
		bool AllowMerge();
		int UpperLimit();
		int LowerLimit();
		string FileFilter();
		IArgumentValueList[] ValueList();
		/// <summary>
		/// Type crosses COM as a plain int; the interface itself defines no mapping for its values.
		/// </summary>
		int Type();
	}

	[ComVisible(true)]
	[Guid("f14b1aed-061a-4b9b-a1fa-8ec1fa2ca6af")]
	public interface IOptionGroup
	{
		string Name();
		string Description();
		bool Hidden();
		string HelpKeyword();
		IOptionGroup[] Groups();
		IToolOption[] Options();
	}

	[ComVisible(true)]
	[Guid("A8AFD5E4-D515-4a24-A924-BDBE73BD240C")]
	public interface IToolInfoManager
	{
		IToolMetadata LoadFromResource(string assemblyFilename, string resourceName);
		IToolMetadata LoadFromAssembly(string assemblyFilename, string taskClassname);
		IToolMetadata GetMetadata(string toolKey);
	}

	[ComVisible(true)]
	[Guid("BF38DEFE-8E74-47e2-AC15-0D0F128F71E3")]
	public interface IToolMetadata
	{
		string Name();
		IToolOption[] GetOptions();
		IToolOption GetOption(string name);
		IOptionGroup[] GetGroups();
		string Description();
		string PropertyPrefix();
		string[] FileExtensions();
		IToolParameter[] Inputs();
	}

	[ComVisible(true)]
	[Guid("A3446DE3-5B98-46e5-88E8-FE5F3753D3E8")]
	public interface IToolOption
	{
		string Name();
		string Description();
		string LongDescription();
		string EnabledText();
		string DisabledText();
		bool ArgumentRequired();
		bool ExcludeFromDefaultSave();
		string DefaultValue();
		IOptionArgument Argument();
		IToolOption Parent();
		/// <summary>
		/// Children are reached by count and index rather than as an array, unlike Groups and
		/// Options on IOptionGroup.
		/// </summary>
		int ChildCount();
		IToolOption GetChild(int index);
		string GroupName();
		bool Hidden();
	}

	[ComVisible(true)]
	[Guid("2AC65ACC-4A74-45ae-A01D-D4CB9FF0072F")]
	public interface IToolParameter
	{
		string Name();
		string Description();
		int Type();
	}
}
