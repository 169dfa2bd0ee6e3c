/*
 * COM contracts between a host environment and build tasks: IBDSHostObject supplies file services,
 * build checks, progress and logging, ICallBackObject receives diagnostics, and ITaskErrorCounts
 * tallies errors and warnings.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Build.Framework;

namespace TwineCompile.Ref.Common
{
	/// <summary>
	/// The Guid attributes fix each interface's COM identity; changing one, or reordering members,
	/// breaks binary compatibility with existing COM callers.
	/// </summary>
	[ComVisible(true)]
	[Guid("A4D9D06E-8539-31E3-A363-96DF9D3DB925")]
	public interface IBDSHostObject
	{
		void ClearFileAgeCache();
		/// <summary>
		/// CommandLineTask ignores the bool result and treats a non-null tempFilename as success.
		/// </summary>
		bool CreateTemporaryFile(string filename, out string tempFilename);
		void DeleteTemporaryFile(string tempFilename);
		bool ForceSaveFile(string filename, out string savedFilename);
		long GetFileTime(string filename);
		ILogger GetLogger();
		string GetProjectFullPath();
		bool IncErrorCount();
		bool IncHintCount();
		bool IncWarningCount();
		void KibitzResult(string kibitzTarget, string result);
		void PostCompile(string inputFilenames, string outputFilenames, bool success);
		void SetLogger(ILogger logger);
		void SetProjectFullPath(string value);
		/// <summary>
		/// shouldBuild is passed by ref, so the host reads the caller's value and may overwrite it.
		/// </summary>
		void ShouldBuild(string filename, string outputFilename, ref bool shouldBuild);
		void ShowCommandLine(string toolDesc, string commandLine, string filename);
		bool UpdateProgressDialog(int kind, string filename, int lineCount, int totalLines);
		ICallBackObject CallbackObject { get; set; }
	}

	[ComVisible(true)]
	[Guid("059D603E-3490-342C-8A71-E90082DED6CD")]
	public interface ICallBackObject
	{
		void LogError(string subcategory, string errorCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
		void LogHint(string subcategory, string hintCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
		void LogMessage(int importance, string message);
		void LogWarning(string subcategory, string warningCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
		/// <summary>
		/// Raw pointers; the interface alone gives no type or owner for what they point to.
		/// </summary>
		IntPtr LastMessage { get; set; }
		IntPtr LastParentMessage { get; set; }
	}

	[ComVisible(true)]
	[Guid("CD28592C-E687-4b17-9999-845E206B4D48")]
	public interface ITaskErrorCounts
	{
		void IncErrorCount();
		void IncWarningCount();
	}
}
