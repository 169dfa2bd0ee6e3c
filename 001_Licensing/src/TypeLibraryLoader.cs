using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

internal sealed partial class TypeLibraryLoader {
	private TypeLibraryLoader() {}

	/// <summary>
	/// Loads a COM type library and converts it into a dynamic assembly.
	/// </summary>
	/// <param name="libraryFullPath">full path to the type library</param>
	/// <returns>the converted assembly, or null when loading or converting fails</returns>
	public static Assembly LoadTypeLibAssembly(string libraryFullPath) {
		try {
			object obj = null;
			TypeLibConverter converter;
			ImporterNotifySink callback;
			AssemblyBuilder asmBuilder;

			// RegKind_None loads the library without registering it. Any failure, including one
			// from the converter, is caught below and returns null.
			LoadTypeLibEx(libraryFullPath, RegKind.RegKind_None, out obj);

			if (obj == null) {
				return null;
			}

			converter = new TypeLibConverter();
			callback = new ImporterNotifySink();
			// The assembly name is the library file name without its extension. The output file
			// name is a resource prefix plus the library file name.
			asmBuilder = converter.ConvertTypeLibToAssembly(obj, ResourceStrings.Get("ᒲᓗᓝᓎᓛᓘᓙᒗ") + Path.GetFileName(libraryFullPath), TypeLibImporterFlags.None, callback, null, null, Path.GetFileNameWithoutExtension(libraryFullPath), null);
			
			return asmBuilder;
		}
		catch (Exception) { return null; }
	}

	/// <summary>
	/// This sink ignores events and does not resolve referenced type libraries, returning null for
	/// each.
	/// </summary>
	internal class ImporterNotifySink : ITypeLibImporterNotifySink {
		public void ReportEvent(ImporterEventKind EventKind, int EventCode, string EventMsg) {
		}
    
		public Assembly ResolveRef(object TypeLib) {
			return null;
		}
	}
}
