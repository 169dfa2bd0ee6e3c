namespace BranoMex.Prirara.VisualStudio.Utilities
{
	using System;
	using System.IO;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	// Written here: the check TextViewNavigator.NavigateToSpan makes before it looks the file up in
	// the running document table.
	public partial class FileUtils
	{
		/// <summary>
		/// A read-only file is handed to the shell's query-edit service (which checks a
		/// source-controlled file out); a refusal throws, as the navigation's other failures do.
		/// </summary>
		public static void CheckForReadOnly(string fileName)
		{
			if (!File.Exists(fileName) || (File.GetAttributes(fileName) & FileAttributes.ReadOnly) == 0)
				return;
			IVsQueryEditQuerySave2 queryEdit = Package.GetGlobalService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
			if (queryEdit == null)
				return;
			uint result, flags;
			ErrorHandler.ThrowOnFailure(queryEdit.QueryEditFiles(0, 1, new string[] { fileName }, null, null, out result, out flags));
			if (result != (uint)tagVSQueryEditResult.QER_EditOK)
				throw new Exception("The file " + fileName + " is read-only");
		}
	}
}
